/*
 * Holds integer ad, rate-me, Facebook, offer-wall and remove-ads settings with built-in defaults,
 * and can print them all as text. Nothing here reads, validates or changes the fields; ToString
 * only prints them.
 */
using UnityEngine;

public class ConfigData {
	//in sec
	public int interstitialRequestInterval = 600;
	//interstitial shows up randomly, the shows up rate is taken into account
	public int interstitialWeightAdColony = 1;
	public int interstitialWeightAdMob = 1;
	public int interstitialWeightChartboost = 1;
	//in sec
	public int rewardedInterstitialRequestInterval = 60;
	//in sec
	public int facebookTimeout0 = 1800;
	/// <summary>
	/// 24 * 60 * 60 is 86400 seconds (one day); 604800 below is seven days.
	/// </summary>
	public int facebookTimeout1 = 24 * 60 * 60;
	public int facebookTimeout2 = 604800;
	//in sec
	public int rateMeTimeout0 = 0;
	public int rateMeTimeout1 = 1800;
	public int rateMeTimeout2 = 24 * 60 * 60;
	public int rateMeTimeout3 = 72 * 60 * 60;
	public int offerWallWeightSponsorPay = 1;
	public int offerWallWeightSuperSonic = 1;
	/// <summary>
	/// 2700 seconds is 45 minutes; the next two are one day and seven days.
	/// </summary>
	public int removeAdsTimeout0 = 2700;
	public int removeAdsTimeout1 = 24 * 60 * 60;
	public int removeAdsTimeout2 = 7 * 24 * 60 * 60;
	//in sec
	public int interstitialRequestIntervalOnAppStart = 300;

	/// <summary>
	/// Writes one "label: value" line per field, in declaration order, each ending in "\n". The
	/// first label reads interstitialInterval, not the field's name. A new field shows up here only
	/// if a line is added for it.
	/// </summary>
	public override string ToString () {
		string str = string.Empty;
		
		str += "interstitialInterval: " + interstitialRequestInterval + "\n";
		str += "interstitialWeightAdColony: " + interstitialWeightAdColony + "\n";
		str += "interstitialWeightAdMob: " + interstitialWeightAdMob + "\n";
		str += "interstitialWeightChartboost: " + interstitialWeightChartboost + "\n";
		str += "rewardedInterstitialRequestInterval: " + rewardedInterstitialRequestInterval + "\n";
		str += "facebookTimeout0: " + facebookTimeout0 + "\n";
		str += "facebookTimeout1: " + facebookTimeout1 + "\n";
		str += "facebookTimeout2: " + facebookTimeout2 + "\n";
		str += "rateMeTimeout0: " + rateMeTimeout0 + "\n";
		str += "rateMeTimeout1: " + rateMeTimeout1 + "\n";
		str += "rateMeTimeout2: " + rateMeTimeout2 + "\n";
		str += "rateMeTimeout3: " + rateMeTimeout3 + "\n";
		str += "offerWallWeightSponsorPay: " + offerWallWeightSponsorPay + "\n";
		str += "offerWallWeightSuperSonic: " + offerWallWeightSuperSonic + "\n";
		str += "removeAdsTimeout0: " + removeAdsTimeout0 + "\n";
		str += "removeAdsTimeout1: " + removeAdsTimeout1 + "\n";
		str += "removeAdsTimeout2: " + removeAdsTimeout2 + "\n";
		str += "interstitialRequestIntervalOnAppStart: " + interstitialRequestIntervalOnAppStart + "\n";
		
		return str;
	}
}
