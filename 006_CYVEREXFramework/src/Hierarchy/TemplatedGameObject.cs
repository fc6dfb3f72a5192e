using CSLib.Net.Annotations;
using CYVEREX.Framework.Templates;

namespace CYVEREX.Framework.Hierarchy
{
   /// <summary>
   ///    Represents a <see cref="GameObject" /> that has a <see cref="Template" />.
   /// </summary>
   public class TemplatedGameObject
      : GameObject
   {
      private bool gameObjectIsDisposed;
      private ITemplate gameObjectTemplate;
      private ResourceDisposeManager gameObjectTemplateInstance;

      /// <summary>
      ///    Gets the template of this instance.
      /// </summary>
      /// <value>The template.</value>
      [CanBeNull]
      public ITemplate Template
      {
         get { return this.gameObjectTemplate; }
      }

      internal void SetTemplate(ITemplate template)
      {
         this.gameObjectTemplate = template;
      }

      internal ResourceDisposeManager GetResourceDisposer()
      {
         return this.gameObjectTemplateInstance;
      }

      internal void SetResourceDisposer(ResourceDisposeManager templateInstance)
      {
         this.gameObjectTemplateInstance = templateInstance;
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
         // Base object cleanup, including children and functionalities, runs before the template
         // resources are released.
         base.OnDisposed(disposing);

         if (!disposing)
            return;

         if (this.gameObjectIsDisposed)
            return;

         // Marked disposed first so a nested dispose call during resource release returns early.
         this.gameObjectIsDisposed = true;

         if (this.GetResourceDisposer() != null)
            this.GetResourceDisposer().Dispose();
         // Both references are dropped after disposal, so Template always reads null afterwards.
         this.SetResourceDisposer(null);
         this.SetTemplate(null);
      }
   }
}
