/*
 * On start, gives each stage renderer a random sprite and plays a random animator state. It passes
 * that state name to a RollTarget on the same object, if there is one.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConiferRandomizer : MonoBehaviour {

	[System.Serializable]
	public class Stage {
		public SpriteRenderer renderer;
		public List<Sprite> variations;
	}
	
	[SerializeField] private List< Stage > mStages;
	
	[SerializeField] private List< string > mAnimations;
	
	protected void Start() {
		foreach( Stage stage in mStages ) {
			// Integer Random.Range excludes its upper bound, so indices run 0 to Count - 1.
			stage.renderer.sprite = stage.variations[ Random.Range( 0, stage.variations.Count ) ];
		}
		string defaultAnimation = mAnimations[ Random.Range( 0, mAnimations.Count ) ];
		GetComponent< Animator >().Play( defaultAnimation );
		RollTarget target = GetComponent< RollTarget >();
		if( target != null ) {
			target.defaultAnimation = defaultAnimation;
		}
	}
}
