using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Keeps numberOfObjects rooftop blocks in a queue, moving the one furthest behind to the front,
/// and scales block sizes, gaps and speed by level.
/// </summary>
public class SkylineLevelManager : MonoBehaviour {

	public StateManager stateManager;
	public GameObject runner;

	public int score = 0;//count how many passed
	public Text scoreText;

	public Transform prefab; // the level prefab
	public int numberOfObjects;
	public int maxLevel = 1; // max level
	public float recycleOffset;
	
	public Vector3 startPosition;
	public Vector3 startScale;
	public Vector2[] gaps; // {min, max}
	public Vector3[] minSizes; // {min_x, min_y, min_z}
	public Vector3[] maxSizes; // {max_x, max_y, max_z}
	public float[] thresholds;
	public float[] angleSpeeds; // for each level, how quick would the player be?
	public float[] angleSpeedToScaleSpeedRatio;
	
	public int curLevel = 0;
	
	public Vector3 nextPosition;
	public Vector3 nextScale;

	private Queue<LevelBlock> blockQueue;

	public void updateNextPosition(LevelBlock lb) {
		// The level used for the next block goes up one once the spawn x passes the current
		// threshold, but never past maxLevel.
		int new_level = nextPosition.x > thresholds[curLevel] ? Mathf.Min(curLevel+1,maxLevel) : curLevel;
		// Positions are centres, so the gap is measured from edge to edge: half the old width, the
		// gap, then half the new width.
		nextPosition.x += lb.prefab.localScale.x/2; // add current width
		nextPosition.x += Random.Range (gaps[new_level].x, gaps[new_level].y); // add gap
		nextScale = new Vector3(
			Random.Range(minSizes[new_level].x, maxSizes[new_level].x), 
			Random.Range(minSizes[new_level].y, maxSizes[new_level].y), 
			Random.Range(minSizes[new_level].z, maxSizes[new_level].z));
		
		nextPosition.x += nextScale.x/2; // add future width
	}

	public void StartLevel() {
		runner.GetComponent<Player> ().ScaleSpeed = angleSpeeds [curLevel] * angleSpeedToScaleSpeedRatio [curLevel];
	}

	public void updateLevel() {
		Vector3 runner_pos = runner.transform.parent.position;
		if (runner_pos.x > thresholds[curLevel]) {
			// curLevel goes up one, clamped at maxLevel; thresholds and the speed
			// arrays need maxLevel+1 entries.
			curLevel = Mathf.Min(curLevel + 1,maxLevel);
			runner.GetComponent<Player> ().ScaleSpeed = angleSpeeds [curLevel] * angleSpeedToScaleSpeedRatio [curLevel];
		}
	}

	// call to check if player dead.
	public bool CheckDead(float axisx){
		foreach (LevelBlock lb in blockQueue) {
			if( runner != null ){
				// The pivot's x counts as on a roof if it lies within the block's span, edges
				// included.
				if( lb.prefab.position.x - lb.prefab.localScale.x / 2f <= axisx ){
					if( lb.prefab.position.x + lb.prefab.localScale.x / 2f >= axisx ){
						// A second landing on a roof already scored adds no point.
						if( lb.isScored == false && stateManager.gState == GameState.Play){
							score = score + 1;
							scoreText.text = score.ToString();
							// The tutorial stays up for the first point.
							if(score > 1){
								UIManager.Instance.HideTutorial();
							}
							lb.isScored = true;
						}

						return true;
					}
				}
			}
		}
		return false;
	}

	void Start() {
		blockQueue = new Queue<LevelBlock>(numberOfObjects);
		nextPosition = startPosition;
		nextScale = startScale;
		for (var i = 0; i < numberOfObjects; i++) {
			LevelBlock lb = new LevelBlock((Transform)Instantiate(prefab),false,this);
			// Recycling puts the block at the pending position before that position moves on to
			// the next.
			blockQueue.Enqueue(lb.recycle());
			updateNextPosition(lb);
		}
	}

	void Update() {

		if (StateManager.Inst.gState == GameState.GameOver) { // no update if Game is Over
			return;		
		}

		updateLevel ();

		// At most one block is recycled per frame, and only once the oldest is recycleOffset
		// behind the runner's pivot.
		if (blockQueue.Peek().prefab.position.x + recycleOffset < runner.transform.parent.position.x) {
			LevelBlock lb = blockQueue.Dequeue().recycle();
			blockQueue.Enqueue(lb);
			updateNextPosition(lb);
		}
	}

}

public class LevelBlock {
	public Transform prefab;
	public bool isScored; // has it been scored already?
	private SkylineLevelManager manager;

	public LevelBlock(Transform prefab, bool isScored, SkylineLevelManager manager) {
		this.prefab = prefab;
		this.isScored = isScored;
		this.manager = manager;
	}

	public LevelBlock recycle() {
		prefab.localPosition = manager.nextPosition;
		prefab.localScale = manager.nextScale;
		isScored = false;
		return this;
	}
}
