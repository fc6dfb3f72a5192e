/*
 * Declares two marker attributes that only store flags. AssemblyFlagAttribute keeps a boolean
 * passed to its constructor. OptionAttribute keeps four settable properties, each read and written
 * straight through one private field with no checks.
 */
using System;
using System.Runtime.InteropServices;

[AttributeUsage(AttributeTargets.Assembly, Inherited = false, AllowMultiple = false)]
[ComVisible(true)]
internal sealed class AssemblyFlagAttribute : Attribute
{
	private bool _value;
	private bool mIsDefined;

	/// <summary>
	/// Ctr of the <see cref="AssemblyFlagAttribute"/>
	/// </summary>
	public AssemblyFlagAttribute(bool aValue)
	{
		_value = aValue;
		// Every constructed instance starts with IsBoxed true; only its setter can clear it.
		mIsDefined = true;
	}

	public bool GetValue()
	{
		return _value;
	}

	public bool IsBoxed
	{
		get
		{
			return mIsDefined;
		}
		set
		{
			mIsDefined = value;
		}
	}
}

/// <summary>
/// AllowMultiple is true, so code that reads these attributes must expect several OptionAttribute
/// instances on the same target.
/// </summary>
[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Struct |
	AttributeTargets.Enum | AttributeTargets.Method | AttributeTargets.Property |
	AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface |
	AttributeTargets.Parameter | AttributeTargets.Delegate,
	Inherited = false,
	AllowMultiple = true)]
[ComVisible(true)]
internal sealed class OptionAttribute : Attribute
{
	private bool mShouldExclude;
	private bool mIsDefined;
	private string mPlatform;
	private bool mActive;

	/// <summary>
	/// Defaults are Enabled, Required and Active true and Title "Any". Named arguments in an
	/// attribute usage are applied after this constructor, so they override these defaults.
	/// </summary>
	public OptionAttribute()
	{
		mShouldExclude = true;
		mIsDefined = true;
		mPlatform = "Any";
		mActive = true;
	}

	public bool Enabled
	{
		get
		{
			return mShouldExclude;
		}
		set
		{
			mShouldExclude = value;
		}
	}
	public bool Required
	{
		get
		{
			return mIsDefined;
		}
		set
		{
			mIsDefined = value;
		}
	}
	public string Title
	{
		get
		{
			return mPlatform;
		}
		set
		{
			mPlatform = value;
		}
	}
	public bool Active
	{
		get
		{
			return mActive;
		}
		set
		{
			mActive = value;
		}
	}
}
