/*
 * Builds the display name of the current room from LocalStorage's scene id and room type, looking
 * it up in IOSPrivateConfig or the match config. It returns - when no case or config entry
 * matches.
 */
using IPhone_Config;

public class SceneInfo
{
    public static string GetSceneName()
    {
        string name = "-";
        uint sceneid = LocalStorage.SceneId;
        IOSPrivateConfig iosConfig = ConfigProvider.Instance.GetConfig<IOSPrivateConfig>();
        Config.Match.Root matchcfg = ConfigProvider.Instance.GetConfig<Config.Match.Root>();

        switch (LocalStorage.RoomType)
        {
            case ROOM_TYPE.NORMAL:
                // Scene 9243 has a fixed name. Other normal scenes resolve through SceneDetailList
                // to a field and level, and the name becomes FieldName-LevelName.
                if (sceneid == 9243)
                {
                    name = "休闲场";
                }
                else
                {
                    SceneDetailItem[] scenedetaillist = iosConfig.SceneDetailList;
                    FieldMappingT[] mappings = iosConfig.FieldMapping;

                    // The loops do not stop at a match, so if several entries match, the last one
                    // wins. The loop conditions treat null arrays as empty.
                    for (int i = 0; (scenedetaillist != null && i < scenedetaillist.Length); i++)
                    {
                        if (scenedetaillist[i].SceneID == sceneid)
                        {
                            for (int j = 0; (mappings != null && j < mappings.Length); j++)
                            {
                                if (mappings[j].FieldID == scenedetaillist[i].FieldType)
                                {
                                    LevelMappingT[] levelmappings = mappings[j].Levels;
                                    for (int k = 0; (levelmappings != null && k < levelmappings.Length); k++)
                                    {
                                        if (levelmappings[k].LevelID == scenedetaillist[i].LevelType)
                                        {
                                            name = mappings[j].FieldName + "-" + levelmappings[k].LevelName;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                break;
            case ROOM_TYPE.FRIEND_ROOM:
                // Friend rooms take their name from the play-scene entry for this scene id, if
                // there is one.
                FriendToPlaySceneinfo playsceneinfo = iosConfig.GetPlaySceneInfo(sceneid);
                if (playsceneinfo != null)
                {
                    name = playsceneinfo.SceneName;
                }
                break;
            case ROOM_TYPE.CHALLENGE_MATCH:
                // Challenge matches use the scene id as the match id.
                if (matchcfg != null && matchcfg.HasMatchID(sceneid))
                {
                    name = matchcfg.GetMatch(sceneid).Name;
                }
                break;
            case ROOM_TYPE.OLYMPIC_MATCH:
                // Matches the stored series id against each Olympic match. This only succeeds
                // while the stored match id equals the overall Olympic match id; otherwise the
                // name stays -.
                for (int i = 0; (matchcfg != null && i < matchcfg.OlympicMatch.Length); i++)
                {
                    if (LocalStorage.SeriesID == matchcfg.OlympicMatch[i].SeriesId.Value &&
                        LocalStorage.MatchID == matchcfg.OlympicSettings.OverallMatchId.Value)
                    {
                        name = matchcfg.OlympicMatch[i].Name;
                    }
                }
                break;
            default:
                break;
        }
        return name;
    }
}
