/*
 * Interface with a single ProductProduced event carrying ProductProducedEventArgs from the Level
 * namespace.
 */
using System;
using Dalvetra.FarmFrenzy2.Gameplay.Level;

internal interface IProductProducer
{
  event EventHandler<ProductProducedEventArgs> ProductProduced;
}
