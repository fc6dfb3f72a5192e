/*
 * Models a cat that collects products. It picks the nearest product that is in game and not
 * already active, marks it active, heads toward it, and collects it once within 30 units or once
 * it stops getting closer. Assigning ProductToCollect moves the event subscriptions to the new
 * product and switches between Working and Idle, and entering Idle searches again. So collection,
 * destruction or a failed pickup all lead to a fresh search, and changes to the nearby-products
 * collection trigger one when the target is removed or the cat has none.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using CSLib.Net.Annotations;
using Dalvetra.FarmFrenzy2.Gameplay.Products;
using CYVEREX.Framework.Collections;
using CYVEREX.Framework.Serialization;
using Microsoft.Xna.Framework;

namespace Dalvetra.FarmFrenzy2.Gameplay.Animals
{
  [Serializer("CatSerializer")]
  public sealed class Cat : AnimalBase
  {
    private ObservableCollection<Product> _products;
    private Product _productToCollect;
    private float _distanceToProduct;
    public float DistanceToProduct
    {
      get
      {
        return _distanceToProduct;
      }
      set
      {
        _distanceToProduct = value;
      }
    }
    internal ObservableCollection<Product> GetNearbyProducts()
    {
      return _products;
    }

    /// <summary>
    /// Unsubscribes from the previous collection first, so only the current collection's changes
    /// reach CatCollectionChanged.
    /// </summary>
    internal void SetNearbyProducts(ObservableCollection<Product> value)
    {
      if (_products != null)
      {
        _products.CollectionChanged -= CatCollectionChanged;
      }
      _products = value;
      if (_products != null)
      {
        _products.CollectionChanged += CatCollectionChanged;
      }
    }
    private Product ProductToCollect
    {
      get
      {
        return _productToCollect;
      }
      set
      {
        // Detaches the old target's handlers so its later events no longer trigger searches.
        if (_productToCollect != null)
        {
          _productToCollect.Destroyed -= SetProduct;
          _productToCollect.Collected -= ProductCollected;
        }
        _productToCollect = value;
        if (_productToCollect != null)
        {
          _productToCollect.Destroyed += SetProduct;
          _productToCollect.Collected += ProductCollected;
                    
          // Marking the product active makes other searches skip it, since SetProduct ignores
          // active products.
          _productToCollect.SetActive(true);
          State = AnimalState.Working;
        }
        else
        {
          State = AnimalState.Idle;
        }
      }
    }

    internal void Respawn()
    {
      Initialize(AnimalCatalog.GetCatHelper());
      // A landing cat does not search yet; the search happens when its state later changes to
      // Idle.
      if (State != AnimalState.Landing)
        SetProduct();
    }

    private void SetProduct()
    {
      if (GetNearbyProducts() == null)
      {
        ProductToCollect = null;
        return;
      }
      Product productToCollect = null;
      // Compares squared distances, which keeps the order without square roots. If no product is
      // InGame and inactive, the target becomes null and the cat goes Idle.
      float distanceToProduct = float.MaxValue;
      foreach (var product in GetNearbyProducts())
      {
        if (product.State != ProductState.InGame || product.IsActive())
          continue;
        var posDistance = product.Position - Position;
        float distance = posDistance.LengthSquared();
        if (distance >= distanceToProduct)
          continue;
        distanceToProduct = distance;
        productToCollect = product;
      }
      ProductToCollect = productToCollect;
    }

    internal override void UpdateMovement(GameTime gameTime)
    {
      base.UpdateMovement(gameTime);
      if (State != AnimalState.Working)
        return;
      var distance = ProductToCollect.Position - Position;
      float positionToCurrentDistance = distance.LengthSquared();
      // DistanceToProduct starts at float.MaxValue when work begins. Example: 1600 then 1225 keeps
      // walking, but a squared distance of 900 or less, or one that did not shrink, triggers a
      // pickup attempt.
      if (positionToCurrentDistance > 900f && positionToCurrentDistance < DistanceToProduct)
      {
        DistanceToProduct = positionToCurrentDistance;
      }
      else
      {
        // A failed pickup drops the target, which sends the cat to Idle and a new search.
        if (!ProductToCollect.TryCollect())
          ProductToCollect = null;
      }
    }

    protected override void OnDisposed(bool disposing)
    {
      base.OnDisposed(disposing);
      if (!disposing)
        return;
      if (_products != null)
      {
        _products.CollectionChanged -= CatCollectionChanged;
        _products = null;
      }
      if (_productToCollect != null)
      {
        _productToCollect.Destroyed -= SetProduct;
        _productToCollect.Collected -= ProductCollected;
        _productToCollect = null;
      }
    }

    protected override void OnStateChanged(AnimalState oldValue, AnimalState newValue)
    {
      base.OnStateChanged(oldValue, newValue);
      if (newValue == AnimalState.Idle)
      {
        SetProduct();
      }
      else if (newValue == AnimalState.Working)
      {
        // Aims once straight at the product and locks direction until the target changes.
        var distance = ProductToCollect.Position - Position;
        SetNewDirection(distance);
        CanChangeDirection = false;
        DistanceToProduct = float.MaxValue;
      }
    }

    private void ProductCollected([NotNull] object sender, [NotNull] EventArgs e)
    {
      SetProduct();
    }

    private void SetProduct([NotNull] object sender, [NotNull] EventArgs e)
    {
      SetProduct();
    }

    private void CatCollectionChanged([NotNull] object sender, [NotNull] NotifyCollectionChangedEventArgs<Product> e)
    {
      // Collection changes are ignored while the cat is landing, dying or killed.
      if (State == AnimalState.Landing || State == AnimalState.Dying || State == AnimalState.Killed)
        return;
      // Searches again if the current target was removed or if the cat has none.
      if(e.OldItems.Contains(ProductToCollect))
      {
        SetProduct();
      }
      else if (ProductToCollect == null)
      {
        SetProduct();
      }
    }
  }
}
