/*
 * Fades a level scene toward a chosen color over a set time, leaving a 3x3 tile area around one
 * map location lit. The constructor collects tiles outside that area, and paintables whose
 * position lies outside its pixel rectangle, skipping expired and ignored ones. It also collects
 * every overlay, and these fade to transparent instead. Update is called each frame until
 * IsComplete, and objects that expire meanwhile drop out through their Expired event. Dispose
 * restores the scene's clear color and the tints it changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using VisualCore;
using VisualCore.Painting;
using World;

namespace Render.Scenes.Transitions
{
	public class Spotlight : IDisposable
	{
		public Spotlight(LevelScene scene, Point mapLocation, Color colorToFadeTo, TimeSpan timeToFade, IEnumerable<PaintableObject> objectsToIgnore)
		{
			this._levelScene = scene;
			// Kept so Dispose can put the scene's clear color back.
			this._levelSceneOriginalColor = this._levelScene.ClearColor;
			this._colorToFadeTo = colorToFadeTo;
			this._timeToFadeRemaining = (this._timeToFadeTotal = timeToFade);
			this._spotLightTiles = new Rectangle(mapLocation, new Point(1, 1));
			// Inflating the 1x1 rectangle by one on each side gives a 3x3 block centred on the
			// location; for example, (4,2) becomes X 3, Y 1, width and height 3.
			this._spotLightTiles.Inflate(1, 1);
			// The same block in pixels, with each component scaled by the tile size.
			this._spotLighttedScreenArea = new Rectangle(this._spotLightTiles.X * RenderUtilities.TileSize, this._spotLightTiles.Y * RenderUtilities.TileSize, this._spotLightTiles.Width * RenderUtilities.TileSize, this._spotLightTiles.Height * RenderUtilities.TileSize);
			for (int i = 0; i < this._levelScene.LevelPainter.PaintableLevel.Tiles.Count; i++)
			{
				PaintableTile paintableTile = this._levelScene.LevelPainter.PaintableLevel.Tiles[i];
				// Tiles are tested by map coordinates, while the other paintables below are tested
				// by pixel position against the scaled rectangle.
				if (!this._spotLightTiles.Contains(paintableTile.Tile.MapLocation))
				{
					paintableTile.Expired += this.PaintableObject_Expired;
					this._objectsToFade.Add(paintableTile);
				}
			}
			for (int j = 0; j < this._levelScene.LevelPainter.PaintableCollection.Paintables.Count; j++)
			{
				PaintableObject paintableObject = this._levelScene.LevelPainter.PaintableCollection.Paintables[j];
				if (!paintableObject.IsExpired && !objectsToIgnore.Contains(paintableObject) && !this._spotLighttedScreenArea.Contains(paintableObject.GetXYPositionAsPoint()))
				{
					paintableObject.Expired += this.PaintableObject_Expired;
					this._objectsToFade.Add(paintableObject);
				}
			}
			// Overlays are faded regardless of where they lie, so none stay visible inside the lit
			// area.
			foreach (PaintableBase overlay in this._levelScene.LevelPainter.OverlayCollection.OverlayMap.Values)
			{
				this._objectsToClear.Add(overlay);
			}
		}

		public void Update(GameTime gameTime)
		{
			if (this.IsComplete)
			{
				return;
			}
			this._timeToFadeRemaining -= gameTime.ElapsedGameTime;
			// The fraction of the fade elapsed so far; with 2 s total and 0.5 s remaining, amount
			// is 0.75.
			float amount = 1f - (float)(this._timeToFadeRemaining.TotalSeconds / this._timeToFadeTotal.TotalSeconds);
			// Lerps from the current color rather than the original, so each frame moves further
			// from wherever the previous frame left it.
			this._levelScene.ClearColor = Color.Lerp(this._levelScene.ClearColor, this._colorToFadeTo, amount);
			for (int i = 0; i < this._objectsToFade.Count; i++)
			{
				PaintableBase paintableBase = this._objectsToFade[i];
				paintableBase.Tint = new Color?(Color.Lerp(paintableBase.GetTint(), this._colorToFadeTo, amount));
			}
			for (int j = 0; j < this._objectsToClear.Count; j++)
			{
				PaintableBase overlay = this._objectsToClear[j];
				overlay.Tint = new Color?(Color.Lerp(overlay.GetTint(), Color.Transparent, amount));
			}
			if (this._timeToFadeRemaining <= TimeSpan.Zero)
			{
				this.IsComplete = true;
			}
		}

		private void RemovePaintableObject(PaintableObject paintableObject)
		{
			paintableObject.Expired -= this.PaintableObject_Expired;
			this._objectsToFade.Remove(paintableObject);
		}

		private void PaintableObject_Expired(object sender, EventArgs e)
		{
			// Unsubscribes and drops the expired object, so it is no longer tinted by Update or
			// reset by Dispose.
			this.RemovePaintableObject(sender as PaintableObject);
		}
		private Color _colorToFadeTo;
		private Color _levelSceneOriginalColor;
		private LevelScene _levelScene;
		private List<PaintableObject> _objectsToFade = new List<PaintableObject>();
		private List<PaintableBase> _objectsToClear = new List<PaintableBase>();
		private Rectangle _spotLightTiles;
		private Rectangle _spotLighttedScreenArea;
		private TimeSpan _timeToFadeRemaining;
		private TimeSpan _timeToFadeTotal;
		public bool IsComplete { get; private set; }
		#region IDisposable

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (!disposing)
			{
				return;
			}
			this._levelScene.ClearColor = this._levelSceneOriginalColor;
			if (this._objectsToClear != null)
			{
				// Each pass resets and removes the head of the list, and removal shrinks it, so
				// the loop ends once every remaining object has been restored.
				while (this._objectsToFade.Count > 0)
				{
					this._objectsToFade.First<PaintableObject>().ResetTint();
					this.RemovePaintableObject(this._objectsToFade.First<PaintableObject>());
				}
				this._objectsToFade = null;
			}
			if (this._objectsToClear != null)
			{
				for (int i = 0; i < this._objectsToClear.Count; i++)
				{
					// Clears the tint applied while fading.
					this._objectsToClear[i].Tint = null;
				}
				this._objectsToClear.Clear();
				this._objectsToClear = null;
			}
		}
		#endregion
	}
}
