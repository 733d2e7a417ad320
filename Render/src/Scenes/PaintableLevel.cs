/*
 * Builds the painted grid of tiles for one level and sends tile cues to their animations and event
 * responses. The constructor gathers tile-event publishers and response maps from every
 * WorldDefinition under "WorldSettings", fills the grid (named tiles first, then the rest), and
 * then adds level actors and stickers. Update ticks the publishers, the flow sources and the
 * tiles. When a publisher fires, it picks a random tile and cues it through CueTileAnimation, the
 * same path EventAggregator subscribers reach. EndWorldPublishers or Dispose unhooks the
 * publishers and subscriptions; Dispose also disposes every tile and detaches from the level
 * alarm.
 */
using GalraLin;
using GalraLin.Events;
using GalraLin.Flows;
using GalraLin.Kinds;
using GalraLin.Maps;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Render.Actors;
using Render.Scenes.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using VisualCore;
using VisualCore.Definitions;
using VisualCore.Events;
using VisualCore.Painting;
using VisualCore.Random;
using World.Maps;

namespace Render.Scenes
{
	public class PaintableLevel: IDisposable, IPaintableLevel
	{
		public Level Level { get; private set; }
		public Rectangle Bounds { get; private set; }
		public ReadOnlyCollection<PaintableTile> Tiles { get; private set; }
		public FlowPaintableSourceRetriever FlowSources { get; private set; }
		/// <summary>
		/// Grid indexed [x, y] and sized to the level. After construction every cell holds a tile,
		/// which Recycle, StopTileAnimations and Dispose rely on, since they index every cell
		/// without null checks.
		/// </summary>
		PaintableTile[,] _tiles;
		IContentLibrary _textureLibrary;
		List<TileEventPublisher> _worldPublishers;
		/// <summary>
		/// Per-flow response maps supplied through AddFlowEvent. A flow type with no entry gets no
		/// flow-specific response in CueTileAnimation.
		/// </summary>
		Dictionary<FlowType, EventResponseMap> _flowEventResponseMaps = new Dictionary<FlowType, EventResponseMap>();
		/// <summary>
		/// Merged Events of every world definition. It is cued after every tile cue that passes the
		/// location and liquid checks.
		/// </summary>
		EventResponseMap _aggregatedEventResponseMap;
		RandomTile _randomTile;

		public PaintableLevel(Level level, IContentLibrary textureLibrary, ContentLibrary contentLibrary)
		{
			this.Level = level;
			Level.AlarmRaised += Level_AlarmRaised;
			_randomTile = new RandomTile(Level);

			// Create all the flows that belong in this level.
			FlowSources = new FlowPaintableSourceRetriever(textureLibrary);

			// Now create all the tiles.
			_tiles = new PaintableTile[Level.SizeX, Level.SizeY];

			_worldPublishers = new List<TileEventPublisher>();
			
			_aggregatedEventResponseMap = new EventResponseMap();

			var worldSettings = contentLibrary.GetAll<WorldDefinition>("WorldSettings");

			// Each world definition adds both its publishers and its event responses, so a second
			// definition extends the first rather than replacing it.
			foreach(var item in worldSettings)
			{
				_worldPublishers.AddRange(item.TileEventPublishers);
				_aggregatedEventResponseMap.Add(item.Events);
			}

			_textureLibrary = textureLibrary;

			// Elapsed handlers read _tiles, which the two loads below fill.
			for (int i = 0; i < _worldPublishers.Count; i++)
			{
				_worldPublishers[i].Elapsed += WorldPublisher_Elapsed;
			}

			// Defined tiles go first so that LoadUndefinedTiles only fills the cells still left
			// null.
			LoadDefinedTiles();
			LoadUndefinedTiles();

			// Enumerating a 2D array visits y fastest, so the list runs (0,0), (0,1), and so on.
			// OfType drops nulls, but none remain after the loads.
			Tiles = new ReadOnlyCollection<PaintableTile>(_tiles.OfType<PaintableTile>().ToList());
			
			// Both subscriptions are removed again in EndWorldPublishers.
			EventAggregator.Subscribe<TileCueEventArgs>(CueTileAnimation);
			EventAggregator.Subscribe<TileRequstedEventArgs>(TileRequested);
			AddLevelDefinedElements();

			for (int i = 0; i < Level.TileStickers.Count; i++)
			{
				AddSticker(Level.TileStickers[i]);
			}

			// Pixel size of the grid. For example, a 20x15 level with a TileSize of 16 gives
			// 320x240.
			Bounds = new Rectangle(0, 0, Level.SizeX * RenderUtilities.TileSize, Level.SizeY * RenderUtilities.TileSize);
		}

		private void AddLevelDefinedElements()
		{
			foreach (var item in Level.LevelDefinedElements)
			{
				var actor = ActorFactory.CreateActor(item.Value, item.Key);
				PaintableCollectionObjectCreatedEventArgs.Raise(actor);
				actor.Initialize();
				actor.Activate();
			}
		}

		/// <summary>
		/// Sticker setup order: create, raise the creation event, set Idle, place on the tile with
		/// its justification, raise the sort modifier, then initialize and activate. This method is
		/// public, so stickers can also be added after construction.
		/// </summary>
		public void AddSticker(StickerMarker stickerMarker)
		{
			// Only StickerKind.TileSticker markers produce solid stickers.
			var stickerToAdd = new Render.Stickers.TileSticker(stickerMarker.Name, stickerMarker.Facing, GetStickerSortLayer(stickerMarker), stickerMarker.Kind == StickerKind.TileSticker);
			PaintableCollectionObjectCreatedEventArgs.Raise(stickerToAdd, true);
			stickerToAdd.VisualManager.SetToAnimation(new Cue(GameEvent.Idle), true);
			stickerToAdd.SetToTile(new Point(stickerMarker.X, stickerMarker.Y), stickerMarker.HorizontalJustification, stickerMarker.VerticalJustification);
			stickerToAdd.SortModifier = 100;
			stickerToAdd.Initialize();
			stickerToAdd.Activate();
		}

		/// <summary>
		/// Chooses the layer by sticker name alone: the two trim names go to Middle, the border
		/// sticker to Foreground, and any other name to Background.
		/// </summary>
		private SortLayer GetStickerSortLayer(StickerMarker tileStickerMarker)
		{
			if(tileStickerMarker.Name == "TrimLeft" || tileStickerMarker.Name == "TrimRight")
			{
				return SortLayer.Middle;
			}
			if(tileStickerMarker.Name == "TileBorderSticker")
			{
				return SortLayer.Foreground;
			}
			return SortLayer.Background;
		}

		private void Level_AlarmRaised(object sender, EventArgs e)
		{
			ShakeScreenEventArgs.Raise(ScreenShakeType.Light);
		}

		/// <summary>
		/// Picks a random tile weighted by the publisher's Oddity. A location outside the level
		/// definition's size ends the call with no event. Otherwise a global event carrying the
		/// area of effect is raised, and the chosen tile is cued locally.
		/// </summary>
		private void WorldPublisher_Elapsed(object sender, TileEventPublisher e)
		{
			Point newLocation = _randomTile.GetTile(e.Oddity);

			if (newLocation.X < 0 || newLocation.X >= Level.LevelDefinition.SizeX || newLocation.Y < 0 || newLocation.Y >= Level.LevelDefinition.SizeY)
			{
				return;
			}

			PaintableTile targetTile = _tiles[newLocation.X, newLocation.Y];

			GlobalEventArgs.Raise(new Cue(e.GameEvent, e.Direction), newLocation, e.AreaOfEffect);

			CueTileAnimation(new TileCueEventArgs()
			{
				Cue = new Cue(e.GameEvent, e.Direction),
				Target = targetTile,
				Location = newLocation
			});
		}

		/// <summary>
		/// Publishers tick first, then flow sources, then every tile in the flat Tiles list.
		/// </summary>
		public void Update(GameTime gameTime)
		{
			for (int i = 0; i < _worldPublishers.Count; i++)
			{
				_worldPublishers[i].Update(gameTime);
			}

			FlowSources.Update(gameTime);
			for (int i = 0; i < Tiles.Count; i++)
			{
				Tiles[i].Update(gameTime);
			}
		}

		/// <summary>
		/// Answers a request by writing the tile into the event args. An invalid location leaves
		/// RequestedTile untouched.
		/// </summary>
		public void TileRequested(TileRequstedEventArgs tileRequestedEventArgs)
		{
            if (Level.IsValidLocation(tileRequestedEventArgs.MapLocation))
			{
				tileRequestedEventArgs.RequestedTile = Level[tileRequestedEventArgs.MapLocation];
			}
		}

		/// <summary>
		/// Tiles without a flow animate and run their own responses. Tiles with a flow use the map
		/// registered for that flow type, if any. In both cases the aggregated world map is cued
		/// last.
		/// </summary>
		public void CueTileAnimation(TileCueEventArgs cueTileAnimationEventArgs)
		{
            if (!Level.IsValidLocation(cueTileAnimationEventArgs.Location))
			{
				return;
			}

			PaintableTile pTile = _tiles[cueTileAnimationEventArgs.Location.X, cueTileAnimationEventArgs.Location.Y];
			if (pTile.Tile.FlowType != FlowType.None)
			{
				// A liquid flow on a tile whose properties are not liquid only reacts to
				// WalkEnded cues. It ignores every other cue, including the aggregated
				// world response.
				if(FlowUtilities.IsFlowLiquid(pTile.Tile.FlowType) && !pTile.Tile.TileProperties.IsLiquid)
				{
					if(cueTileAnimationEventArgs.Cue.Category != GameEvent.WalkEnded)
					{
						return;
					}
				}
				EventResponseMap flowMap;
				// Looks up the same tile as pTile.
				if (_flowEventResponseMaps.TryGetValue(_tiles[cueTileAnimationEventArgs.Location.X, cueTileAnimationEventArgs.Location.Y].Tile.FlowType, out flowMap))
				{
					flowMap.Cue(cueTileAnimationEventArgs.Cue, cueTileAnimationEventArgs.Target, cueTileAnimationEventArgs.SuppressSound, cueTileAnimationEventArgs.ParticleKiller);
				}
			}
			else
			{
				pTile.VisualManager.CueAnimation(cueTileAnimationEventArgs.Cue, true);

				pTile.VisualManager.CueEventResponse(cueTileAnimationEventArgs.Cue, cueTileAnimationEventArgs.Target, cueTileAnimationEventArgs.SuppressSound, cueTileAnimationEventArgs.ParticleKiller);
			}
			// Reached for flow and non-flow tiles alike, unless the liquid check above returned
			// early.
			_aggregatedEventResponseMap.Cue(cueTileAnimationEventArgs.Cue, cueTileAnimationEventArgs.Target, cueTileAnimationEventArgs.SuppressSound, cueTileAnimationEventArgs.ParticleKiller);
		}

		/// <summary>
		/// Resets each tile in place and reactivates it. No creation events are raised, unlike the
		/// initial load.
		/// </summary>
		public void Recycle()
		{
			for (int x = 0; x < Level.SizeX; x++)
			{
				for (int y = 0; y < Level.SizeY; y++)
				{
					_tiles[x, y].Recycle();
					_tiles[x, y].Initialize();
					_tiles[x, y].Activate();
				}
			}
		}

		/// <summary>
		/// Replaces any map already registered for the same flow type.
		/// </summary>
		public void AddFlowEvent(FlowType flowType, EventResponseMap eventResponseMap)
		{
			_flowEventResponseMaps[flowType] = eventResponseMap;
		}

		public void StopTileAnimations()
		{
			for (int x = 0; x < Level.SizeX; x++)
			{
				for (int y = 0; y < Level.SizeY; y++)
				{
					_tiles[x, y].VisualManager.CurrentAnimation.Stop();
				}
			}
		}

		/// <summary>
		/// Clearing the list makes later Update calls tick no publishers. A second call finds the
		/// list empty and only repeats the unsubscribes.
		/// </summary>
		public void EndWorldPublishers()
		{
			if (_worldPublishers != null)
			{
				for (int i = 0; i < _worldPublishers.Count; i++)
				{
					_worldPublishers[i].Elapsed -= WorldPublisher_Elapsed;
				}
				_worldPublishers.Clear();
				EventAggregator.Unsubscribe<TileCueEventArgs>(CueTileAnimation);
				EventAggregator.Unsubscribe<TileRequstedEventArgs>(TileRequested);
			}
		}

		#region IDisposable code

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Tiles are disposed first, then the level alarm is unhooked, then the publishers and
		/// aggregator subscriptions.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_tiles != null)
				{
					PaintableTile[,] localTiles = _tiles;
					int upperBoundX = localTiles.GetUpperBound(0);
					int upperBoundY = localTiles.GetUpperBound(1);

					for (int x = localTiles.GetLowerBound(0); x <= upperBoundX; x++)
					{
						for (int y = localTiles.GetLowerBound(1); y <= upperBoundY; y++)
						{
							localTiles[x, y].Dispose();
						}
					}
					_tiles = null;
				}
				if (Level != null)
				{
					Level.AlarmRaised -= Level_AlarmRaised;
					Level = null;
				}
				EndWorldPublishers();
			}
		}

		#endregion IDisposable code

		/// <summary>
		/// Each key carries coordinates and a visual name. Entries with a null Name are skipped, so
		/// LoadUndefinedTiles fills those cells.
		/// </summary>
		private void LoadDefinedTiles()
		{
			foreach (var item in Level.LevelDefinedTiles)
			{
				if (item.Key.Name == null)
				{
					continue;
				}
				var paintable = new PaintableTile(Level[new Point(item.Key.X, item.Key.Y)], Level, FlowSources, item.Key.Name);
				PaintableCollectionObjectCreatedEventArgs.Raise(paintable);
				paintable.Initialize();
				paintable.Activate();
				_tiles[item.Key.X, item.Key.Y] = paintable;
			}
		}

		/// <summary>
		/// Any cell still empty gets the level definition's visual name for an undefined tile at
		/// that location.
		/// </summary>
		private void LoadUndefinedTiles()
		{
			for (int x = 0; x < Level.SizeX; x++)
			{
				for (int y = 0; y < Level.SizeY; y++)
				{
					if (_tiles[x, y] == null)
					{
						Point location = new Point(x, y);
						PaintableTile tile = new PaintableTile(Level[location], Level, FlowSources, Level.LevelDefinition.GetUndefinedTileVisualName(new Point(x, y)));
						PaintableCollectionObjectCreatedEventArgs.Raise(tile);
						tile.Initialize();
						tile.Activate();
						_tiles[x, y] = tile;
					}
				}
			}
		}
	}
}
