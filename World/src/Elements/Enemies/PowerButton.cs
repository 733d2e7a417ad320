namespace World.Elements.Enemies
{
    using GalraLin;
    using Maps;

    /// <summary>
    /// Button that is a power source of the level: the bollards retract while every power button
    /// is pressed.
    /// </summary>
    public class PowerButton : ButtonBase, IPowerSource
    {
        public override GameObjectKind Category => GameObjectKind.PowerButton;
    }
}
