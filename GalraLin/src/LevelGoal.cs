/*
 * Level goals. None is declared last, so the zero default is Egg, not None.
 */
namespace GalraLin
{
    public enum LevelGoal
    {
        Egg,
        Jailbreak,
        Sabotage,
        Singularity,
        None
    }
}
