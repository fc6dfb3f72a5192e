using CSLib.Net.Annotations;
using CYVEREX.Framework.Templates;

namespace CYVEREX.Framework.Hierarchy
{
   /// <summary>
   ///    Represents a <see cref="Functionality" /> that has a <see cref="Template" />.
   /// </summary>
   public class TemplatedFunctionality
      : Functionality
   {
      private bool functionalityIsDisposed;
      private ITemplate functionalityTemplate;
      private ResourceDisposeManager functionalityTemplateInstance;

      /// <summary>
      ///    Gets the template of this instance.
      /// </summary>
      /// <value>The template.</value>
      [CanBeNull]
      public ITemplate Template
      {
         get { return this.functionalityTemplate; }
      }

      internal void SetTemplate(ITemplate template)
      {
         this.functionalityTemplate = template;
      }

      internal ResourceDisposeManager GetResourceDisposer()
      {
         return this.functionalityTemplateInstance;
      }

      internal void SetResourceDisposer(ResourceDisposeManager templateInstance)
      {
         this.functionalityTemplateInstance = templateInstance;
      }

      /// <summary>
      ///    Called when this instance is being disposed.
      /// </summary>
      /// <param name="disposing">
      ///    <code>
      ///       <see langword="true" />
      ///    </code>
      ///    to release both managed and unmanaged resources;
      ///    <code>
      ///       <see langword="false" />
      ///    </code>
      ///    to release only unmanaged resources.
      /// </param>
      protected override void OnDisposed(bool disposing)
      {
         // Base cleanup runs before the template resources are released.
         base.OnDisposed(disposing);

         if (!disposing)
            return;

         if (this.functionalityIsDisposed)
            return;

         // Flag set before disposing the resources so a re-entrant dispose call returns early.
         this.functionalityIsDisposed = true;

         if (this.GetResourceDisposer() != null)
            this.GetResourceDisposer().Dispose();
         // References are cleared even when no disposer was set, so Template reads null
         // afterwards.
         this.SetResourceDisposer(null);
         this.SetTemplate(null);
      }
   }
}
