#region Using Directives

using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Threading;
using CSLib.Net.Annotations;

#endregion

namespace CYVEREX.Framework.Collections
{
  /// <summary>
  /// A set of methods and properties for dynamic strings of type <see cref="String" />. 
  /// Strings modified by an observable string builder can be sensed by event.
  /// </summary>
  /// <seealso cref="StringBuilder" />
  [UsedImplicitly(ImplicitUseKindFlags.Default, ImplicitUseTargetFlags.WithMembers)]
  public sealed class ObservableStringBuilder : IDisposable
  {
    #region Fields

    /// <summary>
    /// The wrapped builder; it stays set from construction until disposal, which sets it to null,
    /// so every member used after Dispose fails on it.
    /// </summary>
    private StringBuilder stringBuilder;
    /// <summary>
    /// Set when a change happens while notices are held back, so that RestoreChangeEvent knows
    /// whether one Changed notice is owed.
    /// </summary>
    private bool isChangedEvent;
    /// <summary>
    /// While true, OnChanged only records that a change happened and raises nothing.
    /// </summary>
    private bool isSuppressEvent;
    /// <summary>
    /// Makes a second Dispose call do nothing instead of clearing a builder that is already null.
    /// </summary>
    private bool isDisposed;

    /// <summary>
    /// Backing delegate for Changed; it is read and replaced as a whole, so a handler list that has
    /// been read stays fixed even if handlers are added later.
    /// </summary>
    private EventHandler changedEvent;

    #endregion

    #region Class Constructor Methods

    /// <summary>
    /// Initializes a new instance of the <see cref="ObservableStringBuilder" /> class.
    /// </summary>
    public ObservableStringBuilder()
    {
      stringBuilder = new StringBuilder();
    }

    /// <summary>
    /// Finalizes an instance of the <see cref="ObservableStringBuilder" /> class.
    /// </summary>
    ~ObservableStringBuilder()
    {
      // The finalizer passes false, so it only returns; the builder and handlers are managed
      // objects and nothing is released here.
      OnDisposing(false);
    }

    #endregion

    #region Events

    /// <summary>
    /// The string builder was changed event.
    /// </summary>
    public event EventHandler Changed
    {
      // Subscription uses a compare-and-swap loop instead of a lock, so concurrent add and remove
      // calls do not lose each other's handlers.
      add
      {
        EventHandler handler = changedEvent;

        EventHandler assumed;

        // Retry until no other thread replaced the delegate between the read and the swap;
        // CompareExchange returns the value it found, and the loop ends only when that equals the
        // value the combination was built from.
        do
        {
          assumed = handler;

          // Delegate.Combine makes a new delegate and leaves the old one unchanged, so a reader
          // holding the old list is not affected.
          EventHandler combination = (EventHandler) Delegate.Combine(assumed, value);

          handler = Interlocked.CompareExchange(ref changedEvent, combination, assumed);
        }
        while (handler != assumed);
      }
      // Same lock-free loop as add. Removing a handler that was never added leaves the list as it
      // was and raises no error.
      remove
      {
        EventHandler handler = changedEvent;

        EventHandler assumed;

        do
        {
          assumed = handler;

          // Delegate.Remove removes the last matching entry, so a handler added twice stays
          // subscribed once after one removal.
          EventHandler combination = (EventHandler) Delegate.Remove(assumed, value);

          handler = Interlocked.CompareExchange(ref changedEvent, combination, assumed);
        }
        while (handler != assumed);
      }
    }

    #endregion

    #region Propetries

    /// <summary>
    /// Gets or sets the maximum number of characters that can be contained 
    /// in the memory allocated by the current instance.
    /// </summary>
    /// <value>
    /// The maximum number of characters that can be contained 
    /// in this instance's allocated memory.
    /// </value>
    /// <exception cref="ArgumentOutOfRangeException">
    /// <b><paramref name="value" /> of <c>Capacity</c> is less than zero.</b> -or- 
    /// <b><paramref name="value" /> of <c>Capacity</c> is greater than <see cref="P:MaxCapacity" />.</b>
    /// </exception>
    /// <remarks><see cref="P:Capacity" />.</remarks>
    /// <seealso cref="StringBuilder.Capacity" />.
    public int Capacity
    {
      // Capacity only changes storage and never the text, so neither accessor raises Changed.
      get { return stringBuilder.Capacity; }
      set { stringBuilder.Capacity = value; }
    }

    /// <summary>
    /// Gets the index position of the last element in the <see cref="ObservableStringBuilder" />.
    /// </summary>
    /// <value>
    /// The index.
    /// </value>
    /// <seealso cref="StringBuilder.Length" />.
    public int Length
    {
      get { return stringBuilder.Length; }
      // Setting Length truncates or pads the text but raises no Changed notice, unlike the Append,
      // Insert, Remove and Replace methods.
      set { stringBuilder.Length = value; }
    }

    /// <summary>
    /// Gets the maximum capacity of this instance.
    /// </summary>
    /// <value>The maximum number of characters this instance can contain.</value>
    /// <remarks><see cref="P:MaxCapacity" /></remarks>
    /// <seealso cref="StringBuilder.MaxCapacity"/>
    [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic",
                     Justification = "As designed.")]
    public int MaxCapacity
    {
      // A fixed Int32.MaxValue is returned instead of the wrapped builder's value, so both always
      // read the same on this framework.
      get { return Int32.MaxValue; }
    }

    /// <summary>
    /// Retrieves a subscript.
    /// </summary>
    /// <value>
    /// A character of the string buolder.
    /// </value>
    /// <remarks>
    /// The subscript operator was associated with respective string buolder, that ensures a simple visualization 
    /// of the history of the subscript.
    /// </remarks>
    public char this[int index]
    {
      get { return stringBuilder[index]; }
      // Writing a character through the indexer changes the text without raising Changed.
      set { stringBuilder[index] = value; }
    }

    #endregion

    /// <summary>
    /// Performs an implicit type conversion from <see cref="ObservableStringBuilder" />
    /// to the <see cref="StringBuilder"/>.
    /// </summary>
    /// <param name="stringBuilder">The string builder.</param>
    public static implicit operator StringBuilder([NotNull] ObservableStringBuilder stringBuilder)
    {
      // The caller gets the inner builder itself, not a copy, so edits made through it raise no
      // Changed notice; after Dispose this returns null.
      return stringBuilder.stringBuilder;
    }

    /// <summary>
    /// Clears the current string builder, releases it and removes all handlers 
    /// of the <see cref="Changed" /> event.
    /// </summary>
    public void Dispose()
    {
      // Handlers are detached and the text cleared only on this path; Clear still raises Changed
      // once, unless notices are held back.
      OnDisposing(true);
      // Nothing is left for the finalizer to do, so it is taken off the finalization queue.
      GC.SuppressFinalize(this);
    }

    #region Append Members

    /// <summary>
    /// Appends the string representation of a specified value to this instance.
    /// </summary>
    /// <param name="value">The value to append.</param>
    /// <returns>
    /// A reference to this instance after the append operation has completed.
    /// </returns>
    /// <exception cref="OutOfMemoryException">
    /// <para>
    /// <b><see cref="P:Length" /> of current value is greater than <see cref="P:MaxCapacity" />.</b> -or-
    /// <b>There is not enough memory available.</b>
    /// </para>
    /// </exception>
    /// <exception cref="ArgumentOutOfRangeException">
    /// The new value of <see cref="P:Length" /> of current value is less than 
    /// <see cref="T:Zero" /> or greater than <see cref="P:MaxCapacity" />.
    /// </exception>
    /// <remarks><see cref="M:Append(SByte)" />.</remarks>
    /// <seealso cref="StringBuilder.Append(sbyte)"/>
    [NotNull]
    public ObservableStringBuilder Append(sbyte value)
    {
      // Changed is raised only after the wrapped append succeeds; if the append throws, listeners
      // are not told.
      stringBuilder.Append(value);
      OnChanged();

      // Returns this wrapper, not the inner builder, so chained calls keep raising Changed.
      return this;
    }

    /// <summary>
    /// Appends the string representation of a specified value to this instance.
    /// </summary>
    /// <param name="value">The value to append.</param>
    /// <returns>
    /// A reference to this instance after the append operation has completed.
    /// </returns>
    /// <exception cref="OutOfMemoryException">
    /// <para>
    /// <b><see cref="P:Length" /> of current value is greater than <see cref="P:MaxCapacity" />.</b> -or-
    /// <b>There is not enough memory available.</b>
    /// </para>
    /// </exception>
    /// <exception cref="ArgumentOutOfRangeException">
    /// The new value of <see cref="P:Length" /> of current value is less than 
    /// <see cref="T:Zero" /> or greater than <see cref="P:MaxCapacity" />.
    /// </exception>
    /// <remarks><see cref="M:Append(Decimal)" />.</remarks>
    /// <seealso cref="StringBuilder.Append(decimal)"/>
    [NotNull]
    public ObservableStringBuilder Append(decimal value)
    {
      stringBuilder.Append(value);
      OnChanged();

      return this;
    }

    /// <summary>
    /// Appends the string representation of a specified value to this instance.
    /// </summary>
    /// <param name="value">The value to append.</param>
    /// <returns>
    /// A reference to this instance after the append operation has completed.
    /// </returns>
    /// <exception cref="OutOfMemoryException">
    /// <para>
    /// <b><see cref="P:Length" /> of current value is greater than <see cref="P:MaxCapacity" />.</b> -or-
    /// <b>There is not enough memory available.</b>
    /// </para>
    /// </exception>
    /// <exception cref="ArgumentOutOfRangeException">
    /// The new value of <see cref="P:Length" /> of current value is less than 
    /// <see cref="T:Zero" /> or greater than <see cref="P:MaxCapacity" />.
    /// </exception>
    /// <remarks><see cref="M:Append(Boolean)" />.</remarks>
    /// <seealso cref="StringBuilder.Append(bool)"/>
    [NotNull]
    public ObservableStringBuilder Append(bool value)
    {
      stringBuilder.Append(value);
      OnChanged();

      return this;
    }

    /// <summary>
    /// Appends the string representation of a specified value to this instance.
    /// </summary>
    /// <param name="value">The value to append.</param>
    /// <returns>
    /// A reference to this instance after the append operation has completed.
    /// </returns>
    /// <exception cref="OutOfMemoryException">
    /// <para>
    /// <b><see cref="P:Length" /> of current value is greater than <see cref="P:MaxCapacity" />.</b> -or-
    /// <b>There is not enough memory available.</b>
    /// </para>
    /// </exception>
    /// <exception cref="ArgumentOutOfRangeException">
    /// The new value of <see cref="P:Length" /> of current value is less than 
    /// <see cref="T:Zero" /> or greater than <see cref="P:MaxCapacity" />.
    /// </exception>
    /// <remarks><see cref="M:Append(UInt32)" />.</remarks>
    /// <seealso cref="StringBuilder.Append(uint)"/>
    [NotNull]
    public ObservableStringBuilder Append(uint value)
    {
      stringBuilder.Append(value);
      OnChanged();

      return this;
    }

    /// <summary>
    /// Appends the string representation of a specified value to this instance.
    /// </summary>
    /// <param name="value">The value to append.</param>
    /// <returns>
    /// A reference to this instance after the append operation has completed.
    /// </returns>
    /// <exception cref="OutOfMemoryException">
    /// <para>
    /// <b><see cref="P:Length" /> of current value is greater than <see cref="P:MaxCapacity" />.</b> -or-
    /// <b>There is not enough memory available.</b>
    /// </para>
    /// </exception>
    /// <exception cref="ArgumentOutOfRangeException">
    /// The new value of <see cref="P:Length" /> of current value is less than 
    /// <see cref="T:Zero" /> or greater than <see cref="P:MaxCapacity" />.
    /// </exception>
    /// <remarks><see cref="M:Append(UInt16)" />.</remarks>
    /// <seealso cref="StringBuilder.Append(ushort)"/>
    [NotNull]
    public ObservableStringBuilder Append(ushort value)
    {
      stringBuilder.Append(value);
      OnChanged();

      return this;
    }

    /// <summary>
    /// Appends the string representation of a specified value to this instance.
    /// </summary>
    /// <param name="value">The value to append.</param>
    /// <returns>
    /// A reference to this instance after the append operation has completed.
    /// </returns>
    /// <exception cref="OutOfMemoryException">
    /// <para>
    /// <b><see cref="P:Length" /> of current value is greater than <see cref="P:MaxCapacity" />.</b> -or-
    /// <b>There is not enough memory available.</b>
    /// </para>
    /// </exception>
    /// <exception cref="ArgumentOutOfRangeException">
    /// The new value of <see cref="P:Length" /> of current value is less than 
    /// <see cref="T:Zero" /> or greater than <see cref="P:MaxCapacity" />.
    /// </exception>
    /// <remarks><see cref="M:Append(Char)" />.</remarks>
    /// <seealso cref="StringBuilder.Append(char)"/>
    [NotNull]
    public ObservableStringBuilder Append(char value)
    {
      stringBuilder.Append(value);
      OnChanged();

      return this;
    }

    /// <summary>
    /// Appends the string representation of a specified value to this instance.
    /// </summary>
    /// <param name="value">The value to append.</param>
    /// <returns>
    /// A reference to this instance after the append operation has completed.
    /// </returns>
    /// <exception cref="OutOfMemoryException">
    /// <para>
    /// <b><see cref="P:Length" /> of current value is greater than <see cref="P:MaxCapacity" />.</b> -or-
    /// <b>There is not enough memory available.</b>
    /// </para>
    /// </exception>
    /// <exception cref="ArgumentOutOfRangeException">
    /// The new value of <see cref="P:Length" /> of current value is less than 
    /// <see cref="T:Zero" /> or greater than <see cref="P:MaxCapacity" />.
    /// </exception>
    /// <remarks><see cref="M:Append(Single)" />.</remarks>
    /// <seealso cref="StringBuilder.Append(float)"/>
    [NotNull]
    public ObservableStringBuilder Append(float value)
    {
      stringBuilder.Append(value);
      OnChanged();

      return this;
    }

    /// <summary>
    /// Appends the string representation of a specified value to this instance.
    /// </summary>
    /// <param name="value">The value to append.</param>
    /// <returns>
    /// A reference to this instance after the append operation has completed.
    /// </returns>
    /// <exception cref="OutOfMemoryException">
    /// <para>
    /// <b><see cref="P:Length" /> of current value is greater than <see cref="P:MaxCapacity" />.</b> -or-
    /// <b>There is not enough memory available.</b>
    /// </para>
    /// </exception>
    /// <exception cref="ArgumentOutOfRangeException">
    /// The new value of <see cref="P:Length" /> of current value is less than 
    /// <see cref="T:Zero" /> or greater than <see cref="P:MaxCapacity" />.
    /// </exception>
    /// <remarks><see cref="M:Append(Double)" />.</remarks>
    /// <seealso cref="StringBuilder.Append(double)"/>
    [NotNull]
    public ObservableStringBuilder Append(double value)
    {
      stringBuilder.Append(value);
      OnChanged();

      return this;
    }

    /// <summary>
    /// Appends the string representation of a specified value to this instance.
    /// </summary>
    /// <param name="value">The value to append.</param>
    /// <returns>
    /// A reference to this instance after the append operation has completed.
    /// </returns>
    /// <exception cref="OutOfMemoryException">
    /// <para>
    /// <b><see cref="P:Length" /> of current value is greater than <see cref="P:MaxCapacity" />.</b> -or-
    /// <b>There is not enough memory available.</b>
    /// </para>
    /// </exception>
    /// <exception cref="ArgumentOutOfRangeException">
    /// The new value of <see cref="P:Length" /> of current value is less than 
    /// <see cref="T:Zero" /> or greater than <see cref="P:MaxCapacity" />.
    /// </exception>
    /// <remarks><see cref="M:Append(Int64)" />.</remarks>
    /// <seealso cref="StringBuilder.Append(long)"/>
    [NotNull]
    public ObservableStringBuilder Append(long value)
    {
      stringBuilder.Append(value);
      OnChanged();

      return this;
    }

    /// <summary>
    /// Appends the string representation of a specified value to this instance.
    /// </summary>
    /// <param name="value">The value to append.</param>
    /// <returns>
    /// A reference to this instance after the append operation has completed.
    /// </returns>
    /// <exception cref="OutOfMemoryException">
    /// <para>
    /// <b><see cref="P:Length" /> of current value is greater than <see cref="P:MaxCapacity" />.</b> -or-
    /// <b>There is not enough memory available.</b>
    /// </para>
    /// </exception>
    /// <exception cref="ArgumentOutOfRangeException">
    /// The new value of <see cref="P:Length" /> of current value is less than 
    /// <see cref="T:Zero" /> or greater than <see cref="P:MaxCapacity" />.
    /// </exception>
    /// <remarks><see cref="M:Append(Int16)" />.</remarks>
    /// <seealso cref="StringBuilder.Append(short)"/>
    [NotNull]
    public ObservableStringBuilder Append(short value)
    {
      stringBuilder.Append(value);
      OnChanged();

      return this;
    }

    /// <summary>
    /// Appends the string representation of a specified value to this instance.
    /// </summary>
    /// <param name="value">The value to append.</param>
    /// <returns>
    /// A reference to this instance after the append operation has completed.
    /// </returns>
    /// <exception cref="OutOfMemoryException">
    /// <para>
    /// <b><see cref="P:Length" /> of current value is greater than <see cref="P:MaxCapacity" />.</b> -or-
    /// <b>There is not enough memory available.</b>
    /// </para>
    /// </exception>
    /// <exception cref="ArgumentOutOfRangeException">
    /// The new value of <see cref="P:Length" /> of current value is less than 
    /// <see cref="T:Zero" /> or greater than <see cref="P:MaxCapacity" />.
    /// </exception>
    /// <remarks><see cref="M:Append(Int32)" />.</remarks>
    /// <seealso cref="StringBuilder.Append(int)"/>
    [NotNull]
    public ObservableStringBuilder Append(int value)
    {
      stringBuilder.Append(value);
      OnChanged();

      return this;
    }

    /// <summary>
    /// Appends the string representation of a specified subarray of Unicode characters to this instance.
    /// </summary>
    /// <param name="value">A character array.</param>
    /// <param name="startIndex">The starting position in value.</param>
    /// <param name="charCount">The number of characters to append.</param>
    /// <returns>
    /// A reference to this instance after the append operation has completed.
    /// </returns>
    /// <exception cref="ArgumentNullException">
    /// <b><paramref name="value" /> is <see cref="N:null" />.</b>
    /// </exception>
    /// <exception cref="ArgumentOutOfRangeException">
    /// <para>
    /// <b><paramref name="startIndex" /> or <paramref name="charCount" /> is less than zero.</b> -or-
    /// <b><paramref name="startIndex" /> plus <paramref name="charCount" /> 
    /// is not a position within value.</b> -or-
    /// </para>
    /// </exception>
    /// <exception cref="OutOfMemoryException">
    /// <para>
    /// <b><see cref="P:Length" /> of current value is greater than <see cref="P:MaxCapacity" />.</b> -or-
    /// <b>There is not enough memory available.</b>
    /// </para>
    /// </exception>
    /// <seealso cref="StringBuilder.Append(char[],int,int)"/>
    [NotNull]
    public ObservableStringBuilder Append([NotNull] char[] value, int startIndex, int charCount)
    {
      // An out-of-range startIndex or charCount throws here before OnChanged, so a failed call
      // never raises a notice.
      stringBuilder.Append(value, startIndex, charCount);
      OnChanged();

      return this;
    }

    /// <summary>
    /// Appends a copy of this instance with the same value.
    /// </summary>
    /// <param name="value">The value to append.</param>
    /// <returns>
    /// A reference to this instance after the append operation has completed.
    /// </returns>
    /// <exception cref="ArgumentNullException">
    /// <b><paramref name="value" /> is <see cref="N:null" />.</b>
    /// </exception>
    /// <exception cref="OutOfMemoryException">
    /// <para>
    /// <b><see cref="P:Length" /> of current value is greater than <see cref="P:MaxCapacity" />.</b> -or-
    /// <b>There is not enough memory available.</b>
    /// </para>
    /// </exception>
    /// <exception cref="ArgumentOutOfRangeException">
    /// The new value of <see cref="P:Length" /> of current value is less than 
    /// <see cref="T:Zero" /> or greater than <see cref="P:MaxCapacity" />.
    /// </exception>
    /// <remarks><see cref="M:Append(String)" />.</remarks>
    /// <seealso cref="StringBuilder.Append(string)"/>
    [NotNull]
    public ObservableStringBuilder Append([NotNull] string value)
    {
      // Appending a null or empty string leaves the text unchanged but still raises Changed.
      stringBuilder.Append(value);
      OnChanged();

      return this;
    }

    /// <summary>
    /// Appends the string representation of a specified value to this instance.
    /// </summary>
    /// <param name="value">The value to append.</param>
    /// <returns>
    /// A reference to this instance after the append operation has completed.
    /// </returns>
    /// <exception cref="OutOfMemoryException">
    /// <para>
    /// <b><see cref="P:Length" /> of current value is greater than <see cref="P:MaxCapacity" />.</b> -or-
    /// <b>There is not enough memory available.</b>
    /// </para>
    /// </exception>
    /// <exception cref="ArgumentOutOfRangeException">
    /// The new value of <see cref="P:Length" /> of current value is less than 
    /// <see cref="T:Zero" /> or greater than <see cref="P:MaxCapacity" />.
    /// </exception>
    /// <remarks><see cref="M:Append(Byte)" />.</remarks>
    /// <seealso cref="StringBuilder.Append(byte)"/>
    [NotNull]
    public ObservableStringBuilder Append(byte value)
    {
      stringBuilder.Append(value);
      OnChanged();

      return this;
    }

    /// <summary>
    /// Appends a specified Unicode character a specified number of times to this instance.
    /// </summary>
    /// <param name="value">The character to append.</param>
    /// <param name="repeatCount">The number of times to append value.</param>
    /// <returns>
    /// A reference to this instance after the append operation has completed.
    /// </returns>
    /// <exception cref="OutOfMemoryException">
    /// <para>
    /// <b><see cref="P:Length" /> of current value is greater than <see cref="P:MaxCapacity" />.</b> -or-
    /// <b>There is not enough memory available.</b>
    /// </para>
    /// </exception>
    /// <exception cref="ArgumentOutOfRangeException">
    /// The new value of <see cref="P:Length" /> of current value is less than 
    /// <see cref="T:Zero" /> or greater than <see cref="P:MaxCapacity" />.
    /// </exception>
    /// <seealso cref="StringBuilder.Append(char,int)"/>
    [NotNull]
    public ObservableStringBuilder Append(char value, int repeatCount)
    {
      // A repeatCount of zero appends nothing yet still raises Changed.
      stringBuilder.Append(value, repeatCount);
      OnChanged();

      return this;
    }

    /// <summary>
    /// Appends the string representation of a specified object to this instance.
    /// </summary>
    /// <param name="value">The object to append.</param>
    /// <returns>
    /// A reference to this instance after the append operation has completed.
    /// </returns>
    /// <exception cref="ArgumentNullException">
    /// <b><paramref name="value" /> is <see cref="N:null" />.</b>
    /// </exception>
    /// <exception cref="OutOfMemoryException">
    /// <para>
    /// <b><see cref="P:Length" /> of current value is greater than <see cref="P:MaxCapacity" />.</b> -or-
    /// <b>There is not enough memory available.</b>
    /// </para>
    /// </exception>
    /// <exception cref="ArgumentOutOfRangeException">
    /// The new value of <see cref="P:Length" /> of current value is less than 
    /// <see cref="T:Zero" /> or greater than <see cref="P:MaxCapacity" />.
    /// </exception>
    /// <remarks>
    /// <see cref="M:Append(Object)" />.<see cref="M:Object.ToString()" />.
    /// </remarks>
    /// <seealso cref="StringBuilder.Append(object)"/>
    [NotNull]
    public ObservableStringBuilder Append([NotNull] object value)
    {
      stringBuilder.Append(value);
      OnChanged();

      return this;
    }

    /// <summary>
    /// Appends the string representation of a specified value to this instance.
    /// </summary>
    /// <param name="value">The value to append.</param>
    /// <returns>
    /// A reference to this instance after the append operation has completed.
    /// </returns>
    /// <exception cref="OutOfMemoryException">
    /// <para>
    /// <b><see cref="P:Length" /> of current value is greater than <see cref="P:MaxCapacity" />.</b> -or-
    /// <b>There is not enough memory available.</b>
    /// </para>
    /// </exception>
    /// <exception cref="ArgumentOutOfRangeException">
    /// The new value of <see cref="P:Length" /> of current value is less than 
    /// <see cref="T:Zero" /> or greater than <see cref="P:MaxCapacity" />.
    /// </exception>
    /// <remarks><see cref="M:Append(UInt64)" />.</remarks>
    /// <seealso cref="StringBuilder.Append(ulong)"/>
    [NotNull]
    public ObservableStringBuilder Append(ulong value)
    {
      stringBuilder.Append(value);
      OnChanged();

      return this;
    }

    /// <summary>
    /// Appends a substring of this instance to this instance.
    /// </summary>
    /// <param name="value">The string that contains the substring to append. </param>
    /// <param name="startIndex">
    /// The index in value where the substring begins.
    /// </param>
    /// <param name="count">The number characters in value to append.</param>
    /// <returns>
    /// A <see cref="ObservableStringBuilder" />, identical to this string builder.
    /// </returns>
    /// <exception cref="OutOfMemoryException">
    /// <para>
    /// <b><see cref="P:Length" /> of current value is greater than <see cref="P:MaxCapacity" />.</b> -or-
    /// <b>There is not enough memory available.</b>
    /// </para>
    /// </exception>
    /// <exception cref="ArgumentOutOfRangeException">
    /// <para>
    /// <b><paramref name="startIndex" /> or <paramref name="count" /> is less than zero.</b> -or-
    /// <b><paramref name="startIndex" /> plus <paramref name="count" /> is greater than
    /// the length of <paramref name="value" />.</b> -or-
    /// The new value of <see cref="P:Length" /> of current value is less than 
    /// <see cref="T:Zero" /> or greater than <see cref="P:MaxCapacity" />.
    /// </para>
    /// </exception>
    /// <seealso cref="StringBuilder.Append(string,int,int)"/>
    [NotNull]
    public ObservableStringBuilder Append([NotNull] string value, int startIndex, int count)
    {
      stringBuilder.Append(value, startIndex, count);
      OnChanged();

      return this;
    }

    /// <summary>
    /// Appends the string representation of the Unicode characters in a specified array to this instance.
    /// </summary>
    /// <param name="value">A character array.</param>
    /// <returns>
    /// A reference to this instance after the append operation has completed.
    /// </returns>
    /// <exception cref="ArgumentNullException">
    /// <b><paramref name="value" /> is <see cref="N:null" />.</b>
    /// </exception>
    /// <exception cref="OutOfMemoryException">
    /// <para>
    /// <b><see cref="P:Length" /> of current value is greater than <see cref="P:MaxCapacity" />.</b> -or-
    /// <b>There is not enough memory available.</b>
    /// </para>
    /// </exception>
    /// <exception cref="ArgumentOutOfRangeException">
    /// The new value of <see cref="P:Length" /> of current value is less than 
    /// <see cref="T:Zero" /> or greater than <see cref="P:MaxCapacity" />.
    /// </exception>
    /// <remarks><see cref="M:Append(Char[])" />.</remarks>
    /// <seealso cref="StringBuilder.Append(char[])"/>
    [NotNull]
    public ObservableStringBuilder Append([NotNull] char[] value)
    {
      stringBuilder.Append(value);
      OnChanged();

      return this;
    }

    /// <summary>
    /// Appends a formatted string, which contains zero or more format items, 
    /// to this instance.
    /// </summary>
    /// <param name="format">The composite format string.</param>
    /// <param name="arguments">An object array that contains zero or more objects to format.</param>
    /// <returns>
    /// A reference to this instance after the append operation has completed.
    /// </returns>
    /// <exception cref="ArgumentNullException">
    /// <para>
    /// <b><paramref name="format" /> is <see langword="null" />.</b> -or-
    /// <b><paramref name="arguments" /> is <see langword="null" />.</b>
    /// </para>
    /// </exception>
    /// <exception cref="ArgumentException">
    /// <para>
    /// <b><paramref name="format" /> is invalid.</b>
    /// </para>
    /// </exception>
    /// <exception cref="ArgumentOutOfRangeException">
    /// <para>
    /// <b>The index of format item is less than zero, or greater than 
    /// or equal to length of <paramref name="arguments" />.</b> -or-
    /// The new value of <see cref="P:Length" /> of current value is less than 
    /// <see cref="T:Zero" /> or greater than <see cref="P:MaxCapacity" />.
    /// </para>
    /// </exception>
    /// <exception cref="FormatException">
    /// <para>
    /// <b><paramref name="format" /> does not contain a valid format specification.</b>
    /// </para>
    /// </exception>
    /// <exception cref="OutOfMemoryException">
    /// <para>
    /// <b><see cref="P:Length" /> of current value is greater than <see cref="P:MaxCapacity" />.</b> -or-
    /// <b>There is not enough memory available.</b>
    /// </para>
    /// </exception>
    /// <remarks>
    /// <para>
    /// Each format item is replaced by the string representation of the object in the 
    /// corresponding element of <paramref name="arguments" />.
    /// </para>
    /// <para>
    /// The format parameter consists of zero or more runs of characters intermixed with zero or
    /// more indexed placeholders, called format items. The runs of characters are copied verbatim
    /// to the return value, and each format item is replaced by the string representation of a
    /// single argument.
    /// </para>
    /// <para>
    /// The format item syntax is<br/><br/>
    /// <b>{index[,length][:formatString]}</b><br/><br/>
    /// where the matching braces, "{" and "}", are required.
    /// </para>
    /// <para>
    /// The indexed placeholder <b>index</b> is the zero-based position of the element 
    /// in the parameter list whose string representation is to be inserted in the copy 
    /// of the format string in place of the format item. If <b>index</b> does not 
    /// have a corresponding element in <paramref name="arguments" />, an exception is thrown.
    /// </para>
    /// <para>
    /// The post-argument expression <b>formatString</b> indicates how the string representation 
    /// of the argument is to be formatted. This expression is useful for numeric and 
    /// <see cref="T:DateTime" /> values. Possible values are described in the formatting topics 
    /// in .NET Framework Developer's Guide. Examples of valid formattings include the 
    /// "C", "D", "E", "F", "G", "N", "P", and "R" standard numeric format strings; the "d", 
    /// "f", "F", "g", "G", "m", "r", "s", "t", "T", "u", "U", and "Y" standard date and 
    /// time format strings; and the "g", "G", and "o" standard timespan format strings. If you 
    /// do not specify the format expression, the return value is the same as calling the <b>Object.ToString</b> 
    /// method of the argument being formatted. For example:<br/><br/>
    /// <c>String.Format(CultureInfo.InvariantCulture,</c><br/>
    /// <c>  "Type {0} has value {1} in a call of '{2}'",</c><br/>
    /// <c>  object1.GetType().ToString(), object1.ToString())</c><br/>
    /// </para>
    /// <para>
    /// The optional <b>length</b> expression is the predetermined length of the argument to be written.
    /// If the argument is longer than length, the length of the argument is given priority and 
    /// write in its entirety; if the argument is shorter then the variable value enters length additions. 
    /// This element is useful in creating tables or reports. For example, <br/><br/>
    /// <c>String.Format(CultureInfo.InvariantCulture, "{0,-20} {1,5}", stringValue, objectValue)</c><br/>
    /// is similar to<br/>
    /// <c>String.Format(CultureInfo.InvariantCulture, "{0} {1}",<br/>
    /// &#160;&#160;stringValue.PadRight(20),<br/>
    /// &#160;&#160;objectValue.ToString().PadLeft(5))</c><br/>
    /// </para>
    /// <para>
    /// If you do not need to specify length, but want to specify format, you must include the 
    /// comma as a placeholder. For example, <br/><br/>
    /// <c>String.Format(CultureInfo.InvariantCulture, "{0:D}", dateValue)</c> produces the same 
    /// result as<br/>
    /// <c>String.Format(CultureInfo.InvariantCulture, "{0,0:D}", dateValue)</c><br/><br/>
    /// because the <b>length</b> argument is zero and the comma specfies that the format expression
    /// starts at position 1.
    /// </para>
    /// <para>
    /// Literal braces in the format string must appear in pairs. The "}}" pair is formatted 
    /// as a single right brace, and the "{{" pair is formatted as a single left brace. 
    /// For example, <br/><br/>
    /// <c>String.Format(CultureInfo.InvariantCulture, "{0,20} {1}", "{", "}")</c><br/> returns a string that 
    /// is "{                   }". The resulting string is left-justified and padded to a total of 20 
    /// characters.
    /// </para>
    /// <para>
    /// The format item does not have to contain all three parts. Only <b>index</b> need be present. 
    /// You can leave out the optional <b>length</b> and <b>formatString</b> parts. These will result 
    /// in shorter format strings, like
    /// <c>"Type {0} has value {1} in a call of '{2}'"</c>,
    /// </para>
    /// This version of the Format method uses the formatting conventions of the 
    /// current culture to provide a culture-sensitive string. 
    /// </remarks>
    /// <seealso cref="StringBuilder.AppendFormat(string,object[])"/>
    [StringFormatMethod("format")]
    [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider",
                     MessageId = "System.Text.StringBuilder.AppendFormat(System.String,System.Object[])",
                     Justification = "As designed.")]
    [NotNull]
    public ObservableStringBuilder AppendFormat([NotNull] string format, [NotNull] params object[] arguments)
    {
      // A bad format throws before any notice. A call whose result is empty still counts as a
      // change.
      stringBuilder.AppendFormat(format, arguments);
      OnChanged();

      return this;
    }

    /// <summary>
    /// Appends a formatted string, which contains two format items, 
    /// to this instance.
    /// </summary>
    /// <param name="format">The composite format string.</param>
    /// <param name="argument0">First object to format.</param>
    /// <param name="argument1">Second object to format.</param>
    /// <returns>
    /// A reference to this instance after the append operation has completed.
    /// </returns>
    /// <exception cref="ArgumentNullException">
    /// <b><paramref name="format" /> is <see langword="null" />.</b>
    /// </exception>
    /// <exception cref="ArgumentException">
    /// <b>The format is invalid.</b>
    /// </exception>
    /// <exception cref="ArgumentOutOfRangeException">
    /// <para>
    /// <b>The argument of <paramref name="format" /> is less than zero.</b> -or-
    /// </para>
    /// The new value of <see cref="P:Length" /> of current value is less than 
    /// <see cref="T:Zero" /> or greater than <see cref="P:MaxCapacity" />.
    /// </exception>
    /// <exception cref="FormatException">
    /// <b><paramref name="format" /> does not contain a valid format specification.</b>
    /// </exception>
    /// <exception cref="OutOfMemoryException">
    /// <para>
    /// <b><see cref="P:Length" /> of current value is greater than <see cref="P:MaxCapacity" />.</b> -or-
    /// <b>There is not enough memory available.</b>
    /// </para>
    /// </exception>
    /// <seealso cref="StringBuilder.AppendFormat(string,object[])"/>
    /// <seealso cref="M:AppendFormat(String,Object[])" />
    [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider",
                     MessageId = "System.Text.StringBuilder.AppendFormat(System.String,System.Object[])",
                     Justification = "As designed.")]
    [StringFormatMethod("format")]
    [NotNull]
    public ObservableStringBuilder AppendFormat([NotNull] string format, [NotNull] object argument0,
                                                [NotNull] object argument1)
    {
      stringBuilder.AppendFormat(format, argument0, argument1);
      OnChanged();

      return this;
    }

    /// <summary>
    /// Appends a formatted string, which contains three format items, 
    /// to this instance.
    /// </summary>
    /// <param name="format">The composite format string.</param>
    /// <param name="argument0">First object to format.</param>
    /// <param name="argument1">Second object to format.</param>
    /// <param name="argument2">Third object to format.</param>
    /// <returns>
    /// A reference to this instance after the append operation has completed.
    /// </returns>
    /// <remarks>
    /// <para>
    /// Because this string builder's append-and-format procedure uses String.Format, exceptions 
    /// suit for it and work in similar cases.
    /// </para>
    /// <seealso cref="StringBuilder.AppendFormat(string,object[])"/>
    /// <seealso cref="M:AppendFormat(String,Object[])" />
    /// </remarks>
    [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider",
                     MessageId = "System.Text.StringBuilder.AppendFormat(System.String,System.Object[])",
                     Justification = "As designed.")]
    [StringFormatMethod("format")]
    [NotNull]
    public ObservableStringBuilder AppendFormat([NotNull] string format, [NotNull] object argument0,
                                                [NotNull] object argument1, [NotNull] object argument2)
    {
      stringBuilder.AppendFormat(format, argument0, argument1, argument2);
      OnChanged();

      return this;
    }

    /// <summary>
    /// Appends a formatted string, which contains zero or more format items, 
    /// to this instance.
    /// </summary>
    /// <param name="provider">An object that supplies culture-specific formatting information.</param>
    /// <param name="format">The composite format string.</param>
    /// <param name="arguments">An object array that contains zero or more objects to format.</param>
    /// <returns>
    /// A reference to this instance after the append operation has completed.
    /// </returns>
    /// <remarks>
    /// <para>
    /// Applied additional arguments of a specified format provider, in comparison with 
    /// <see cref="M:AppendFormat(String,Object[])" />.
    /// </para>
    /// <seealso cref="StringBuilder.AppendFormat(IFormatProvider,string,object[])"/>
    /// <seealso cref="M:AppendFormat(String,Object[])" />
    /// </remarks>
    [StringFormatMethod("format")]
    [NotNull]
    public ObservableStringBuilder AppendFormat([NotNull] IFormatProvider provider, [NotNull] string format,
                                                [NotNull] params object[] arguments)
    {
      // The provider decides culture formatting here; the overloads without a provider use the
      // current culture.
      stringBuilder.AppendFormat(provider, format, arguments);
      OnChanged();

      return this;
    }

    /// <summary>
    /// Appends a formatted string, which contains one format items, 
    /// to this instance.
    /// </summary>
    /// <param name="format">The composite format string.</param>
    /// <param name="argument0">First object to format.</param>
    /// <returns>
    /// A reference to this instance after the append operation has completed.
    /// </returns>
    /// <remarks>
    /// <para>
    /// Because this string builder's append-and-format procedure uses String.Format, exceptions 
    /// suit for it and work in similar cases.
    /// </para>
    /// <seealso cref="M:AppendFormat(String,Object[])" />
    /// </remarks>
    [StringFormatMethod("format")]
    [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider",
                     MessageId = "System.Text.StringBuilder.AppendFormat(System.String,System.Object[])",
                     Justification = "As designed.")]
    [NotNull]
    public ObservableStringBuilder AppendFormat([NotNull] string format, [NotNull] object argument0)
    {
      stringBuilder.AppendFormat(format, argument0);
      OnChanged();

      return this;
    }

    /// <summary>
    /// Appends the specified <paramref name="value"/> followed by the default line terminator
    /// to the end of the current <see cref="ObservableStringBuilder">string builder</see> object.
    /// </summary>
    /// <param name="value">The string to append.</param>
    /// <returns>
    /// A reference to this instance after the append operation has completed.
    /// </returns>
    /// <exception cref="ArgumentOutOfRangeException">
    /// The new value of <see cref="P:Length" /> of current value is less than 
    /// <see cref="T:Zero" /> or greater than <see cref="P:MaxCapacity" />.
    /// </exception>
    /// <exception cref="OutOfMemoryException">
    /// <para>
    /// <b><see cref="P:Length" /> of current value is greater than <see cref="P:MaxCapacity" />.</b> -or-
    /// <b>There is not enough memory available.</b>
    /// </para>
    /// </exception>
    /// <remarks>
    /// The default line terminator is defined by the <see cref="P:Environment.NewLine" /> 
    /// property.
    /// </remarks>
    /// <seealso cref="M:AppendLine()" />
    /// <seealso cref="StringBuilder.AppendLine(string)"/>
    [NotNull]
    public ObservableStringBuilder AppendLine([NotNull] string value)
    {
      // Environment.NewLine is appended after the value, so the added length depends on the
      // platform, for example "ab" adds four characters on Windows.
      stringBuilder.AppendLine(value);
      OnChanged();

      return this;
    }

    /// <summary>
    /// Appends the default line terminator to the end of the current 
    /// <see cref="ObservableStringBuilder">string builder</see> object.
    /// </summary>
    /// <returns>
    /// A reference to this instance after the append operation has completed.
    /// </returns>
    /// <exception cref="OutOfMemoryException">
    /// <para>
    /// <b><see cref="P:Length" /> of current value is greater than <see cref="P:MaxCapacity" />.</b> -or-
    /// <b>There is not enough memory available.</b>
    /// </para>
    /// </exception>
    /// <exception cref="ArgumentOutOfRangeException">
    /// The new value of <see cref="P:Length" /> of current value is less than 
    /// <see cref="T:Zero" /> or greater than <see cref="P:MaxCapacity" />.
    /// </exception>
    /// <remarks>
    /// The default line terminator is defined by the <see cref="P:Environment.NewLine" /> 
    /// property.
    /// </remarks>
    /// <seealso cref="StringBuilder.AppendLine()" />
    /// <seealso cref="M:AppendLine(String)"/>
    [NotNull]
    public ObservableStringBuilder AppendLine()
    {
      stringBuilder.AppendLine();
      OnChanged();

      return this;
    }

    #endregion

    /// <summary>
    /// Removes all characters from the current <see cref="ObservableStringBuilder" /> 
    /// instance.
    /// </summary>
    /// <returns>
    /// A reference to this instance after all characters have been removed; 
    /// the instance is an empty <see cref="ObservableStringBuilder" />.
    /// </returns>
    /// <remarks>
    /// Apart from the was changed event, it's similar to the <b>Remove(0, Length);</b> algorithm.
    /// </remarks>
    [NotNull]
    public ObservableStringBuilder Clear()
    {
      // Remove(0, Length) empties the text while keeping the allocated capacity. Changed is raised
      // even when the text was already empty.
      stringBuilder.Remove(0, stringBuilder.Length);
      OnChanged();

      return this;
    }

    /// <summary>
    /// Only grows storage, so no Changed notice is raised.
    /// </summary>
    public int EnsureCapacity(int capacity)
    {
      return stringBuilder.EnsureCapacity(capacity);
    }

    /// <summary>
    /// Compares the wrapped builder with sb; passing the implicit conversion of this same wrapper
    /// compares the builder with itself.
    /// </summary>
    public bool Equals([NotNull] StringBuilder sb)
    {
      return stringBuilder.Equals(sb);
    }

    /// <summary>
    /// Inserts a specified number copies of string into this instance at the specified character position.
    /// </summary>
    /// <param name="index">The character index to insert value.</param>
    /// <param name="value">The string to insert.</param>
    /// <param name="count">
    /// The number times to insert value.
    /// </param>
    /// <returns>
    /// A reference to this instance after the insert operation has completed.
    /// </returns>
    /// <exception cref="ArgumentNullException">
    /// <b><paramref name="value" /> is <see langword="null" />.</b>
    /// </exception>
    /// <exception cref="ArgumentOutOfRangeException">
    /// <para>
    /// <b><paramref name="index" /> or <paramref name="count" /> is less than zero.</b> -or- 
    /// <b>The resulting value of <see cref="P:Length" /> of <paramref name="index" /> is 
    /// less than zero or greater than <see cref="P:MaxCapacity" />.</b>
    /// </para>
    /// </exception>
    /// <exception cref="OutOfMemoryException">
    /// <b>There is not enough memory available.</b>
    /// </exception>
    [NotNull]
    public ObservableStringBuilder Insert(int index, [NotNull] string value, int count)
    {
      // With count zero nothing is inserted, but Changed is still raised.
      stringBuilder.Insert(index, value, count);
      OnChanged();

      return this;
    }

    /// <summary>
    /// Inserts a string value at the specified document's position.
    /// </summary>
    /// <param name="index">The character index to insert value.</param>
    /// <param name="value">The string to insert.</param>
    /// <returns>
    /// A reference to this instance after the insert operation has completed.
    /// </returns>
    /// <exception cref="ArgumentNullException">
    /// <b><paramref name="value" /> is <see langword="null" />.</b>
    /// </exception>
    /// <exception cref="ArgumentOutOfRangeException">
    /// <b><paramref name="index" /> or <paramref name="count" /> is less than zero.</b> -or- 
    /// <b>The resulting value of <see cref="P:Length" /> of <paramref name="index" /> is 
    /// less than zero or greater than <see cref="P:MaxCapacity" />.</b>
    /// </exception>
    /// <exception cref="OutOfMemoryException">
    /// <b>There is not enough memory available.</b>
    /// </exception>
    [NotNull]
    public ObservableStringBuilder Insert(int index, [NotNull] string value)
    {
      stringBuilder.Insert(index, value);
      OnChanged();

      return this;
    }

    /// <summary>
    /// Insets an array of type <see cref="T:Char" /> into this <see cref="ObservableStringBuilder" />
    /// at the specified character position.
    /// </summary>
    /// <param name="index">The position in this instance where insertion begins.</param>
    /// <param name="value">A character array of the string that contains the substring to insert.</param>
    /// <returns>
    /// A reference to this instance after the insert operation has completed.
    /// </returns>
    /// <exception cref="ArgumentNullException">
    /// <b><paramref name="value" /> is <see langword="null" />.</b>
    /// </exception>
    /// <exception cref="ArgumentOutOfRangeException">
    /// <b><paramref name="index" /> or <paramref name="count" /> is less than zero.</b> -or- 
    /// <b>The resulting value of <see cref="P:Length" /> of <paramref name="index" /> is 
    /// less than zero or greater than <see cref="P:MaxCapacity" />.</b>
    /// </exception>
    /// <exception cref="OutOfMemoryException">
    /// <b>There is not enough memory available.</b>
    /// </exception>
    [NotNull]
    public ObservableStringBuilder Insert(int index, [NotNull] char[] value)
    {
      stringBuilder.Insert(index, value);
      OnChanged();

      return this;
    }

    /// <summary>
    /// Inserts an array of Unicode characters given by a value and the starting at the specified document's position.
    /// </summary>
    /// <param name="index">
    /// The position in this instance where insertion begins.
    /// </param>
    /// <param name="value">A character array of the string that contains the substring to insert.</param>
    /// <param name="startIndex">The position in value where the substring begins.</param>
    /// <param name="charCount">The number of characters of the substring to insert.</param>
    /// <returns>
    /// A reference to this instance after the insert operation has completed.
    /// </returns>
    /// <exception cref="ArgumentNullException">
    /// <b><paramref name="value" /> is <see langword="null" />.</b>
    /// </exception>
    /// <exception cref="ArgumentOutOfRangeException">
    /// <para>
    /// <b><paramref name="index" /> or <paramref name="count" /> is less than zero.</b> -or- 
    /// <b>The resulting value of <see cref="P:Length" /> of <paramref name="index" /> is 
    /// less than zero or greater than <see cref="P:MaxCapacity" />.</b> -or- 
    /// <b><paramref name="startIndex" /> or <paramref name="charCount" /> is less than zero.</b> -or- 
    /// <b>The sum of <paramref name="charCount" /> and <paramref name="startIndex" /> is greater 
    /// than the length of <paramref name="value" />.</b> -or-
    /// <b>The resulting number of bytes that the observable string builder will contain is equal to
    /// or greater than <see cref="F:Int32.MaxValue" />.</b>
    /// </para>
    /// </exception>
    /// <exception cref="OutOfMemoryException">
    /// <b>There is not enough memory available.</b>
    /// </exception>
    [NotNull]
    public ObservableStringBuilder Insert(int index, [NotNull] char[] value, int startIndex, int charCount)
    {
      stringBuilder.Insert(index, value, startIndex, charCount);
      OnChanged();

      return this;
    }

    /// <summary>
    /// Deletes a specified number of characters from this instance beginning at a specified position.
    /// </summary>
    /// <param name="startIndex">The starting index of the character to remove.</param>
    /// <param name="length">The number of characters to remove.</param>
    /// <returns>
    /// A reference to this instance after the remove operation has completed.
    /// </returns>
    /// <exception cref="ArgumentOutOfRangeException">
    /// <para>
    /// <b><paramref name="startIndex" /> or <paramref name="length" /> is less than zero.</b> -or-
    /// <b><paramref name="startIndex" /> plus <paramref name="length" /> is greater than
    /// the length of <see cref="P:Length" /> of this instance.</b>
    /// </para>
    /// </exception>
    [NotNull]
    public ObservableStringBuilder Remove(int startIndex, int length)
    {
      // Removing zero characters still raises Changed.
      stringBuilder.Remove(startIndex, length);
      OnChanged();

      return this;
    }

    /// <summary>
    /// Replaces all occurrences of a specified string in this instance with another specified string.
    /// </summary>
    /// <param name="oldValue">The string to be replaced.</param>
    /// <param name="newValue">
    /// The string to replace all occurrences of <paramref name="oldValue" />.</param>
    /// <returns>
    /// A reference to this instance with all instances of <paramref name="oldValue" /> 
    /// replaced by <paramref name="newValue" />.
    /// </returns>
    /// <exception cref="ArgumentNullException">
    /// <para>
    /// <b><paramref name="oldValue" /> is <see langword="null" />.</b> -or-
    /// <b><paramref name="newValue" /> is <see langword="null" />.</b>
    /// </para>
    /// </exception>
    /// <exception cref="ArgumentOutOfRangeException">
    /// The resulting <see cref="P:Length" /> of replaced string buillder 
    /// is equal to or greater than <see cref="F:Int32.MaxValue" />.
    /// </exception>
    /// <exception cref="OutOfMemoryException">
    /// <b>Out of memory.</b>
    /// </exception>
    [NotNull]
    public ObservableStringBuilder Replace([NotNull] string oldValue, [NotNull] string newValue)
    {
      // Changed is raised even when oldValue never occurs and the text is unchanged.
      stringBuilder.Replace(oldValue, newValue);
      OnChanged();

      return this;
    }

    /// <summary>
    /// Replaces all occurrences of a specified character in this instance with another specified character.
    /// </summary>
    /// <param name="oldChar">The character to replace.</param>
    /// <param name="newChar">The character to replace <paramref name="oldChar" />, 
    /// or <see langword="null" />.</param>
    /// <returns>
    /// A reference to this instance with all instances of <paramref name="oldChar" /> 
    /// replaced by <paramref name="newChar" />.
    /// </returns>
    [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "char",
                     Justification = "As designed.")]
    [NotNull]
    public ObservableStringBuilder Replace(char oldChar, char newChar)
    {
      // Changed is raised even when no character was replaced.
      stringBuilder.Replace(oldChar, newChar);
      OnChanged();

      return this;
    }

    /// <summary>
    /// Replaces, within a substring of this instance, all occurrences of a specified string 
    /// with another specified string.
    /// </summary>
    /// <param name="oldValue">The string to be replaced.</param>
    /// <param name="newValue">The string to replace all occurrences of <paramref name="oldValue" />.</param>
    /// <param name="startIndex">The position in this instance where the substring begins.</param>
    /// <param name="count">The length of the substring.</param>
    /// <returns>
    /// A reference to this instance with all instances of <paramref name="oldValue" /> 
    /// in the substring replaced by <paramref name="newValue" />.
    /// </returns>
    /// <seealso cref="StringBuilder.Replace(string,string,int,int)"/>
    [NotNull]
    public ObservableStringBuilder Replace([NotNull] string oldValue, [NotNull] string newValue, int startIndex,
                                           int count)
    {
      stringBuilder.Replace(oldValue, newValue, startIndex, count);
      OnChanged();

      return this;
    }

    /// <summary>
    /// Replaces, within a substring of this instance, all occurrences of a specified character 
    /// with another specified character.
    /// </summary>
    /// <param name="oldChar">The character to replace.</param>
    /// <param name="newChar">The character to replace <paramref name="oldChar" />.</param>
    /// <param name="startIndex">The position in this instance where the substring begins.</param>
    /// <param name="count">The length of the substring.</param>
    /// <returns>
    /// A reference to this instance with all instances of <paramref name="oldChar" /> 
    /// in the substring replaced by <paramref name="newChar" />.
    /// </returns>
    /// <seealso cref="StringBuilder.Replace(char,char,int,int)"/>
    [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "char",
                     Justification = "As designed.")]
    [NotNull]
    public ObservableStringBuilder Replace(char oldChar, char newChar, int startIndex, int count)
    {
      stringBuilder.Replace(oldChar, newChar, startIndex, count);
      OnChanged();

      return this;
    }

    #region ToString Members

    /// <summary>
    /// Converts the value of this instance to a <see cref="T:String" />.
    /// </summary>
    /// <exception cref="ArgumentOutOfRangeException">
    /// <b>Out of range of the string builder.</b>
    /// </exception>
    [NotNull]
    public string ToString(int startIndex, int length)
    {
      // Reading text never raises Changed.
      return stringBuilder.ToString(startIndex, length);
    }

    /// <summary>
    /// Converts the value of this instance to a <see cref="T:String" />.
    /// </summary>
    public override string ToString()
    {
      return stringBuilder.ToString();
    }
    #endregion

    #region Events

    /// <summary>
    /// Suppresses the  was changed event until the moment of restoration.
    /// </summary>
    /// <remarks><para>Use with extrem care for complex!</para></remarks>
    public void SuppressChangeEvent()
    {
      // A second call while already suppressed returns here, so a pending change recorded since
      // the first call is not forgotten; calls do not nest, and one RestoreChangeEvent ends
      // suppression.
      if (isSuppressEvent)
        return;

      // Starts a fresh suppression period with no change pending.
      isChangedEvent = false;
      isSuppressEvent = true;
    }

    /// <summary>
    /// Ends suppression and raises at most one Changed notice, however many changes happened
    /// meanwhile; without a pending change nothing is raised.
    /// </summary>
    public void RestoreChangeEvent()
    {
      // Restoring when nothing is suppressed does nothing and raises no notice.
      if (!isSuppressEvent)
        return;

      // The flag must be cleared before OnChanged, or OnChanged would only record the change again
      // and raise nothing.
      isSuppressEvent = false;

      if (isChangedEvent)
        OnChanged();

      // Cleared after raising, so the next suppression period starts with no change pending.
      isChangedEvent = false;
    }

    #endregion

    #region Online Methods

    /// <summary>
    /// Raises the <see cref="Changed"/> event.
    /// </summary>
    private void OnChanged()
    {
      // While suppressed, changes are only recorded; the one notice comes later from
      // RestoreChangeEvent.
      if (isSuppressEvent)
      {
        isChangedEvent = true;
        return;
      }

      // The field is read again for the call; a handler removed on another thread between the
      // check and the call can make this fail.
      if (changedEvent != null)
        changedEvent(this, EventArgs.Empty);
    }

    /// <summary>
    /// Cleans up the string builder for the disposable use.
    /// </summary>
    /// <param name="disposing">
    /// if set to <see langword="true" /> then the dispose operation was required 
    /// and removes all event handlers, otherwise nothing is done.
    /// </param>
    private void OnDisposing(bool disposing)
    {
      // Repeated disposal returns here, so Clear never runs on a null builder.
      if (isDisposed)
        return;

      // The finalizer path stops here, and isDisposed stays false in that case.
      if (!disposing)
        return;

      // Handlers are detached before Clear, so the final clearing raises no notice to anyone.
      changedEvent = null;

      // Clear must run while the builder is still set; setting it to null first would make this
      // call fail.
      Clear();
      stringBuilder = null;

      isDisposed = true;
    }
    #endregion
  }
}
