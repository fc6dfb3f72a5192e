/*
 * Wraps a delegate as an IDisposable: each Dispose call runs the delegate and swallows any
 * exception it throws, including the one a null delegate causes.
 */
using System;
using System.Diagnostics.CodeAnalysis;

internal sealed class ActionDisposable : IDisposable
{
    private readonly Action m_action;

    public ActionDisposable(Action action)
    {
        m_action = action;
    }

    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Just work.")]
    public void Dispose()
    {
        try
        {
            m_action();
        }
        catch (Exception)
        {
        }
    }
}
