using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

using GalraLin;

namespace VisualCore
{
    /// <summary>
    /// Shared drawing state, rebuilt by DisplayChanged. Most members read CurrentEnvironment, so
    /// DisplayChanged must run first.
    /// </summary>
    public static class RenderUtilities
    {
        #region Constants

        static float BounceFactor = .75f;

        #endregion

        #region Fields

        private static int _tileMargin;
        private static double _halfPI = Math.PI / 2.0;

        #endregion

        #region Properties

        public static GraphicsDevice GraphicsDevice { get; private set; }

        public static SpriteBatch SpriteBatch { get; private set; }

        public static Environment CurrentEnvironment { get; private set; }

        public static GameTime GameTime { get; private set; } = new GameTime();

        /// <summary>Lets anyone know the game's display changed.</summary>
        public static event EventHandler EnvironmentChanged;

        public static int TileSize { get { return CurrentEnvironment.TileSize; } }
        public static int TileHalfSize { get; private set; }
        public static int TileQuarterSize { get; private set; }
        private static int TileMargin { set { _tileMargin = value; } }

        public static Vector2 TileOrigin { get; private set; }

        public static Vector3 Gravity { get; private set; }

        public static float BounceFriction { get { return BounceFactor; } }

        public static Vector3 HopMomentum { get; private set; }

        public static double FloatingActorOffset { get; private set; }
        public static double HalfPI { get { return _halfPI; } }

        /// <summary>
        /// This 1x1 teture white neds to be shared by effects that draw geometric shapes
        /// </summary>
        public static Texture2D PointTexture { get; private set; }

        #endregion

        #region Methods

        public static void Update(GameTime gameTime)
        {
            GameTime = gameTime;
        }

        public static void DisplayChanged(GraphicsDeviceManager graphicsDeviceManager, int screenWidth, int screenHeight, float xDpi = 96, float yDpi = 96)
        {
            // Disposes the old point texture before a new one is made for the device.
            CleanUp();

            GraphicsDevice = graphicsDeviceManager.GraphicsDevice;

            // Sampler 0 is set to linear wrap for all drawing on this device.
            GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;
            SpriteBatch = new SpriteBatch(GraphicsDevice);

            PointTexture = new Texture2D(GraphicsDevice, 1, 1);
            PointTexture.SetData(new[] { Color.White });

            // The resolution is always HD here. Only the view size and DPI vary.
            SetEnvironment(new Environment(Resolution.HD, GraphicsDevice.DisplayMode, screenWidth, screenHeight, xDpi, yDpi));

            if (EnvironmentChanged != null)
            {
                // Raised after SetEnvironment, so handlers read the new tile size and scales.
                EnvironmentChanged(null, EventArgs.Empty);
            }
        }

        private static void SetEnvironment(Environment environment)
        {
            // A reference comparison. Each DisplayChanged builds a new Environment, so from there
            // this always proceeds.
            if (CurrentEnvironment == environment) { return; }

            CurrentEnvironment = environment;

            // A sixteenth of a tile, at least 1. For example, 64 gives 4 and 8 gives 1.
            _tileMargin = Math.Max(CurrentEnvironment.TileSize / 16, 1);

            TileHalfSize = CurrentEnvironment.TileSize / 2;
            TileQuarterSize = CurrentEnvironment.TileSize / 4;

            TileOrigin = new Vector2(TileHalfSize, TileHalfSize);

            // 32 tiles per second squared along Z. For example, tile 64 gives 2048.
            Gravity = new Vector3(0, 0, TileSize * 32);

            // Movement distance is taken into account for Z value (Gravity) to reach time peak
            // Uses the Milliseconds component of the span, not its total. For example, gravity
            // 2048 and 300 ms give 2048 * 300 / 1300 / 1.5, about 315.
            HopMomentum = new Vector3(0, 0, Gravity.Z * GlobalTimeSpans.NormalMoveTime.Milliseconds / 1300.0f / 1.5f);

            // For example, tile 64 gives 6.4.
            FloatingActorOffset = TileSize / 10.0;
        }

        /// <summary>
        /// This should be called before shuting down a game, or within the GraphicsDeviceManager_DeviceDisposing handler.
        /// </summary>
        public static void CleanUp()
        {
            // Dispose unmanaged resource
            if (PointTexture != null)
            {
                PointTexture.Dispose();
                PointTexture = null;
            }
        }

        /// <summary>
        /// Applies the ratio between the inital resolution and the new adjust resolution
        /// </summary>
        public static Point GetPointScaledToScreen(this Point position)
        {
            // Divides by scale to map screen points back to scene coordinates. For example, X 300
            // at XScale 1.5 gives 200.
            return new Point((int)(position.X / CurrentEnvironment.XScale), (int)(position.Y / CurrentEnvironment.YScale));
        }

        public static Point GetCenterPoint(Rectangle rectangle)
        {
            return new Point(rectangle.Right - rectangle.Width / 2,
                rectangle.Bottom - rectangle.Height / 2);
        }

        /// <summary>
        /// Gets the Pixel location based on map location.
        /// </summary>
        /// <param name="mapLocation">map location</param>
        public static int GetPixelLocationFromTileLocation(int mapLocation)
        {
            return mapLocation * CurrentEnvironment.TileSize;
        }

        public static Point GetPixelLocationFromTileLocation(Point mapLocation)
        {
            return new Point(mapLocation.X * CurrentEnvironment.TileSize, mapLocation.Y * CurrentEnvironment.TileSize);
        }

        public static int GetTileLocationFromPixelLocation(int pixelLocation)
        {
            // Integer division truncates toward zero, so -10 with tile 64 gives 0, not -1.
            return pixelLocation / CurrentEnvironment.TileSize;
        }

        public static Point GetTileLocationFromPixelLocation(Vector3 pixelLocation)
        {
            return new Point(GetTileLocationFromPixelLocation((int)pixelLocation.X), GetTileLocationFromPixelLocation((int)pixelLocation.Y));
        }

        /// <summary>
        /// Returns a value (typically a Postion for expected pixel centering) based on a percentage of the
        /// current tile size. E.g. .5 is Tilesize / 2 (1/2), or .75 is TileSize * (3/4), or .25 is Tiilesize * (1/4)
        /// Typically used for registering an objects posiiton. Used for a default fall back mapping of positions 
        /// when their isn't a position based on a mapping.
        /// </summary>
        public static int PositionRatio(float ratio)
        {
            return (int)(ratio * CurrentEnvironment.TileSize);
        }

        public static bool MomentumMeetsThreshhold(float momentum)
        {
            // Strictly more than 50, in either direction.
            return Math.Abs(momentum) > 50;
        }

        public static float GetJumpHeight(float height)
        {
            return GetJumpHeight(height, Gravity.Z);
        }

        public static float GetJumpHeight(float height, float gravity)
        {
            // Launch speed sqrt(2hg) needed to reach height h. For example, 64 with gravity 2048
            // gives 512.
            return (float)Math.Sqrt(2 * height * gravity);
        }

        public static double GetHypotenuse(int a, int b)
        {
            return GetHypotenuse((double)a, (double)b);
        }

        public static double GetHypotenuse(double a, double b)
        {
            return Math.Sqrt(Math.Pow(a, 2.0) + Math.Pow(b, 2.0));
        }

        /// <summary>
        /// An easy conversion for degrees to radians for drawable rotations.
        /// </summary>
        public static float DegreesToRadians(float degrees)
        {
            // Approximately pi / 180.
            return degrees * .0174533f;
        }

        /// <summary>
        /// This function accounts for scaling that might be applied to the scene e.g. widsecreen
        /// </summary>
        public static int GetXPixelLengthFromInches(float inches)
        {
            // For example, 96 dpi and one inch at XScale 2 give 48.
            return (int)(CurrentEnvironment.XDpi * inches / CurrentEnvironment.XScale);
        }

        public static Color ScaleColorByAlpha(Color color, float alpha)
        {
            // Multiplies RGB by alpha. Convert.ToByte rounds half to even and throws outside 0 to
            // 255, so alpha must be 0 to 1. For example, R 200 at 0.5 gives 100, and A gives 128.
            return new Color(Convert.ToByte(color.R * alpha), Convert.ToByte(color.G * alpha), Convert.ToByte(color.B * alpha), Convert.ToByte(alpha * 255));
        }

        #endregion
    }
}
