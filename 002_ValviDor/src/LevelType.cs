/// <summary>Starting level of a scene (SceneDetailItem.LevelType): 2, 5, 8 or J.</summary>
public enum LevelType
{
    TWO = 0,
    FIVE = 1,
    EIGHT = 2,
    J = 3,
}
