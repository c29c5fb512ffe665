/*
 * Start picks one of two URL switches from the iOS private config according to Place.
 * ShouldDisplay reports that switch's Enabled flag, and ShowService opens its URL through the
 * Apollo common service, so both need Start to have run.
 */
using UnityEngine;

public class Service : MonoBehaviour {

	public ServicePlace Place;

	private ServiceSwitch switchConfig;

	void Start(){
		IOSPrivateConfig cfg = ConfigProvider.Instance.GetConfig<IOSPrivateConfig>();
		if (Place==ServicePlace.xuanchang) {
			switchConfig = cfg.XuanchangService;
		}
		else{
			switchConfig = cfg.FeedbackService;
		}
	}

	public bool ShouldDisplay(){
		return switchConfig.Enabled;
	}

	public void ShowService(){
		Apollo.IApolloCommonService commonService = Apollo.IApollo.Instance.GetService(Apollo.ApolloServiceType.Common) as Apollo.IApolloCommonService;
		commonService.OpenUrl(switchConfig.Url);
	}

	public enum ServicePlace{
		xuanchang,
		feedback,
	}
}
