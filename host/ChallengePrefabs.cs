// The Pasture's objects of the friends' requests and the play-service quests (see Scenes.cs): the
// request handler, the gift button under the resource displays with its counter, and the quest
// display with its balloon prefab. Data only, as the scene holds it.
using UnityEngine;

public static partial class Scenes
{
	static partial void ChallengePrefabs()
	{
		Transform hud = GameObject.Find("HUD").transform;
		Add<RequestHandler>(Child("RequestHandler", null, Vector3.zero));

		// the gift button: a tap opens the overview of the open requests (RequestDisplay)
		GameObject gift = Child("GiftButton", hud, new Vector3(1.5f, 0.4f, 0f));
		gift.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.2f);
		Add<SpriteRenderer>(gift);
		Add<ModularInputHandler>(gift);
		Add<RequestDisplay>(gift);
		RequestPositionHandler position = Add<RequestPositionHandler>(gift);
		Set(position, "mInScreenOffset", new Vector3(0f, -0.15f, 0f));
		GameObject counter = Child("Counter", gift.transform, new Vector3(0.08f, 0.08f, -0.01f));
		Add<CCText>(Child("CounterText", counter.transform, Vector3.zero));
		Set(position, "mCounter", counter);
		Add<GiftDisplayInputHandler>(gift);

		// accepted quests get a balloon from this prefab
		SocialQuestDisplay quests = Add<SocialQuestDisplay>(Child("SocialQuestDisplay", null, Vector3.zero));
		quests.balloonPrefab = PrefabObject("SocialQuestBalloon", typeof(SpriteRenderer), typeof(SocialQuestBalloon));
		PrefabChild("Text", quests.balloonPrefab, typeof(CCText)).transform.localPosition = new Vector3(0f, 0.1f, -0.01f);
	}
}
