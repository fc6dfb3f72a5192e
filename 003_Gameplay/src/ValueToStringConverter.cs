using System;
using CSLib.Net.Annotations;
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.Collections;

/// <summary>
///  
///  Represents a value converter for <see cref="System.String"/>. 
/// 
/// </summary>
internal sealed class ValueToStringConverter<T0>
    : ValueConverterBase<T0, ObservableStringBuilder>
{
    private Action<ObservableStringBuilder, T0> m_convertAction;
    private bool m_isDisposed = false;

    /// <summary>
    /// The output is one builder for the converter's life, which the action refills on every
    /// input change.
    /// </summary>
    public ValueToStringConverter([NotNull] Action<ObservableStringBuilder, T0> convertAction)
        : base((first, second) => ReferenceEquals(first, second), true)
    {
        m_convertAction = convertAction;
        OutputValue = new ObservableStringBuilder();
    }

    public override BindingMode BindingMode
    {
        get
        {
            return BindingMode.OneWay;
        }
    }

    /// <summary>
    /// Only the newer value is written; change events are held back while the builder is cleared
    /// and refilled, so listeners see one change and never the empty text.
    /// </summary>
    protected override void ConvertInputValue(T0 value0, T0 value1)
    {
        OutputValue.SuppressChangeEvent();
        OutputValue.Clear();
        m_convertAction(OutputValue, value1);
        OutputValue.RestoreChangeEvent();
    }

    /// <summary>
    /// Left empty because the binding is one-way only.
    /// </summary>
    protected override void ConvertOutputValue([CanBeNull] ObservableStringBuilder value0, [CanBeNull] ObservableStringBuilder value1)
    {
    }

    /// <summary>
    ///  
    ///  Releases the resources used by this object.
    /// 
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        // The flag is set only on a managed dispose, so repeat calls skip releasing the action and
        // the builder, while the base class is still called every time.
        if (!m_isDisposed)
        {
            if (disposing)
            {
                m_convertAction = null;
                if (OutputValue != null)
                {
                    OutputValue.Dispose();
                }
                m_isDisposed = true;
            }
        }

        base.Dispose(disposing);
    }
}
