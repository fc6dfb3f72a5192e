/*
 * Interface with a single Fail event typed as plain EventHandler, carrying no failure details.
 */
using System;

internal interface IFailureNotifier
{
  event EventHandler Fail;
}
