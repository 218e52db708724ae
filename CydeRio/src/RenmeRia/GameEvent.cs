/*
 * Five game events, from levelCompleted 0 through levelUp 4.
 */
namespace RenmeRia
{
    public enum GameEvent
    {
        levelCompleted,
        levelFailed,
        primaryQuestsCompleted,
        secondaryQuestsCompleted,
        levelUp
    }
}
