/*
 * Finds the first Olympic match config item whose scene id equals sceneId, skipping items without
 * one and returning null when none match.
 */
namespace Olympic {
	public static class Scene {
		public static Config.Match.MatchItem GetMatchBySceneID(int sceneId) {
			Config.Match.Root configOlympic = ConfigProvider.Instance.GetConfig<Config.Match.Root>();
			for (int i = 0; i < configOlympic.OlympicMatch.Length; ++i) {
				Config.Match.MatchItem item = configOlympic.OlympicMatch[i];
				if (item.SceneId != null && item.SceneId.Value == sceneId) {
					return item;
				}
			}
			return null;
		}
		
	}
}
