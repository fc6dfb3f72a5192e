using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

internal sealed partial class StorehouseGameObject
{
    private sealed partial class StorehouseContext
    {
        /// <summary>
        /// A full storehouse gets the fail arrow pointing down at its top.
        /// </summary>
        public void OnFail(object sender, EventArgs e)
        {
            var bounds = Building.GetBounds();
            Level.ExplainInstruction(new Vector2(bounds.Center.X, bounds.Top), SpriteEffects.None);
        }
    }
}
