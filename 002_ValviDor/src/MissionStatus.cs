/// <summary>Mission states under the names MainGameViewController compares MissionModel.Status with.</summary>
public static class MissionStatus
{
    public const TaskLinkStatus UNFINISH = TaskLinkStatus.Doing;
}
