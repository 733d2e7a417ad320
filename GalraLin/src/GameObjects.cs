/*
 * FunctionKind offers None, Constant and Wave. GameObjectKind names each kind of map object, from
 * tiles and the flows Water, Lava, Mud and Ice to turrets, blocks, stickers and particles, with
 * None as the zero default.
 */
namespace GalraLin
{
    public enum FunctionKind
    {
        None,
        Constant,
        Wave
    }

    public enum GameObjectKind
    {
        None,
        EvenTile,
        OddTile,
        Water,
        Lava,
        Mud,
        Ice,
        Turret,
        FlameTurret,
        Fireball,
        PowerButton,
        AlarmButton,
        Teleporter,
        Grib,
        Guard,
        Bollard,
        Squab,
        Conveyor,
        SnapTrap,
        BaseBuilding,
        Fan,
        StoneBlock,
        WoodenBlock,
        IceBlock,
        BlueKeyBlock,
        RedKeyBlock,
        BlueLock,
        RedLock,
        Egg,
        Nest,
        Food,
        Jail,
        TalteroNPC,
        FactoryProduct,
        Singularity,
        Generic,
        Rock,
        Tree,
        Veltatia,
        Particle,
        Event,
        /// <summary>
        /// StickerMarker's constructor turns this value into StickerKind.TileSticker and turns any
        /// other kind, this one included, into FlatSticker.
        /// </summary>
        TileSticker,
        FlatSticker,
        KeyFloppyBlock,
        StaticLock
    }
}
