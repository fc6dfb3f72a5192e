/// <summary>
/// Internal callback, outside any namespace, that can replace its value through ref.
/// </summary>
internal delegate void CoerceValueCallback<TValue>(ref TValue value);
