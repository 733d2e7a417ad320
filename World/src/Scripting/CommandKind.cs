namespace World.Scripting
{
    /// <summary>
    /// The CommandKind is an enum that lists the type of commands 
    /// that can be interpreted by the script engine to perform
    /// actions.
    /// 
    /// You can add a command here, then interpret that command
    /// in the PlayInstruction class.
    /// </summary>
    public enum CommandKind
    {
        /// <summary>
        /// Move with no animation, just take a char step.
        /// </summary>
        Move,
        /// <summary>
        /// Move with a happy face
        /// </summary>
        HappyMove,
        /// <summary>
        /// Idle with no unique animation.
        /// </summary>
        Idle,
        /// <summary>
        /// Idle with worry face.
        /// </summary>
        Worry,
        /// <summary>
        /// Idle with worry face and hop animation.
        /// </summary>
        WorryHop,
        /// <summary>
        /// Idle with happy face.
        /// </summary>
        HappyIdle,
        /// <summary>
        /// Idle with scream face.
        /// </summary>
        Scream,
        /// <summary>
        /// Move with scream face.
        /// </summary>
        ScreamMove,
        /// <summary>
        /// Idle with shake animation.
        /// </summary>
        Shake,
        /// <summary>
        /// Idle with neutral face, used for action, but no animation to start or finish on.
        /// </summary>
        Content,
        /// <summary>
        /// Move with eat face.
        /// </summary>
        EatMove,
        /// <summary>
        /// Move with walk face.
        /// </summary>
        WalkMove,
        /// <summary>
        /// Move with slide face.
        /// </summary>
        SlideMove,
        /// <summary>
        /// Move with eat face.
        /// </summary>
        Eat,
        /// <summary>
        /// Idle with panic face.
        /// </summary>
        Panic,
        /// <summary>
        /// Turn to face a particular direction.
        /// </summary>
        ChangeFacing,
        /// <summary>
        /// Put an element back on the ground.
        /// </summary>
        RestoreFloor,
        /// <summary>
        /// Take an element off the ground.
        /// </summary>
        RemoveFloor,
        /// <summary>
        /// Idle with horrified face, perhaps being used in a script.
        /// </summary>
        Horrified,
        /// <summary>
        /// Move by the Hop animation.
        /// </summary>
        Hop,
        /// <summary>
        /// Remove the element from the map and condtinue a script.
        /// </summary>
        Remove,
        /// <summary>
        /// Idle with happy face, used by the bunny.
        /// </summary>
        Celebrate,
        /// <summary>
        /// These members have no documented face or animation. They are interpreted elsewhere by
        /// name alone, so inserting a member earlier in the list shifts their underlying values.
        /// </summary>
        Look,
        Blink,
        Nod,
        Attack,
        Stomp,
        ChargingUp,
        Fall,
        Wait,
        Unpause,
        Pause,
        Alert,
        Rest,
        Spin,
        Yawn,
        Repel,
        Writhe,
        Bounce,
        Trigger,
        Launch,
        Flip,
        Explode,
        Burst,
        Select,
        HoldWeapon,
        CursorLeft,
        StartPacing,
        TurnOnLight,
        WatchForContact,
        Ascend,
        Angry,
        SpecialCutsceneCommand
    }
}
