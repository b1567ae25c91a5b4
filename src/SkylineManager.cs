/*
 * Keeps a strip of decorative box rows ahead of the runner. Start builds numberOfObjects rows and
 * lays them out from startPosition. Update moves the front row to the far end once it falls more
 * than recycleOffset behind the runner's parent, the pivot in Player. Each row reuses its box
 * transforms and draws a random box count and bounding size. It then places its boxes from the
 * manager's shared nextPosition and pushes that position right by a random step of 1 to 4.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SkylineManager : MonoBehaviour {

	/// <summary>
	/// Shared range for the gap added to nextPosition.x after each row is laid out.
	/// </summary>
	public static float stepMin = 1f;
	public static float stepMax = 4f;
	public GameObject runner;
	public Transform prefab; // the skyline's prefab
	public int numberOfObjects;
	public int maxNumPerRow; // max number of boxes in one row
	public float recycleOffset;
	public Vector3 startPosition;
	public Vector3 nextPosition;
	private Queue<Row> rowQueue;
	public Vector3 bboxMinSize; // min box size
	public Vector3 bboxMaxSize; // max box size

	void Start () {
		rowQueue = new Queue<Row>(numberOfObjects);
		nextPosition = startPosition;
		for( var i = 0; i < numberOfObjects; i++) {
			rowQueue.Enqueue( new Row(this) );
		}
		// Each Row already laid itself out when built, so this second pass lays them out again from
		// startPosition.
		nextPosition = startPosition;
		foreach( Row rw in rowQueue) {
			rw.recycleRow();
		}
	}

	void Update () {
		// At most one row moves per frame; the moved row takes the current nextPosition, which
		// lies past every other row.
		if (rowQueue.Peek().position.x + recycleOffset < runner.transform.parent.position.x) {
			Row rw = rowQueue.Dequeue();
			rw.recycleRow();
			rowQueue.Enqueue(rw);
		}
	}

	public Transform createPrefab() {
		return (Transform)Instantiate(prefab);
	}

}

public class Row {
	private int numObjects;
	/// <summary>
	/// Starts empty so the first rebuild instantiates every box.
	/// </summary>
	private Transform[] objects = new Transform[0];
	public Vector3 position; // starting position
	/// <summary>
	/// Size of the region the row's boxes may occupy, drawn afresh between bboxMinSize and
	/// bboxMaxSize at each rebuild.
	/// </summary>
	private Vector3 bbox;
	private SkylineManager manager;

	enum GenMode {
		MATCH_HEIGHT,
		MATCH_ORIGIN,
		ISLANDS
	} // modes for generating row

	public Row(SkylineManager manager) {
		this.manager = manager;
		recycleRow();
	}

	public void recycleRow() {
		// Integer Random.Range excludes its upper bound, so with maxNumPerRow 3 the row gets 1, 2
		// or 3 boxes.
		numObjects = Random.Range (1, manager.maxNumPerRow + 1);
		Transform[] newObjects = new Transform[numObjects];
		// Existing transforms are reused and only the missing ones are instantiated; when the row
		// shrinks, the extra objects are destroyed.
		for( var i = 0; i < Mathf.Min(newObjects.Length, objects.Length); i++ ) {
			newObjects[i] = objects[i];
		}
		for( var i = newObjects.Length; i < objects.Length; i++ ) {
			Object.Destroy(objects[i].gameObject);
		}
		for( var i = Mathf.Min(newObjects.Length, objects.Length); i < newObjects.Length; i++) {
			newObjects[i] = manager.createPrefab();
		}
		objects = newObjects;
		// set some parameters
		bbox = new Vector3(
			Random.Range (manager.bboxMinSize.x, manager.bboxMaxSize.x), 
			Random.Range (manager.bboxMinSize.y, manager.bboxMaxSize.y), 
			Random.Range (manager.bboxMinSize.z, manager.bboxMaxSize.z)); // the max combining bounding box
		// genBoxes reads manager.nextPosition, which still equals this value because the step is
		// added only afterward.
		position = manager.nextPosition; // the starting position
		genBoxes ();
		// prepare next position
		manager.nextPosition.x += Random.Range (SkylineManager.stepMin, SkylineManager.stepMax);
	}

	private void recycleObject(Transform prefab, Vector3 scale) {
		prefab.localPosition = position;
		prefab.localScale = scale; 
	}

	private void genBoxes() { // create some boxes
		GenMode mode = GenMode.ISLANDS;
		switch( mode ) {
			case GenMode.MATCH_HEIGHT:
				Vector3 sbboxMinSize = manager.bboxMinSize * (1f / Mathf.Sqrt( numObjects ));
				Vector3 sbboxMaxSize = manager.bboxMaxSize * (1f / Mathf.Sqrt( numObjects ));
				float theHeight = Random.Range(manager.bboxMinSize.y,manager.bboxMaxSize.y);
				for( var i = 0; i < numObjects; i++) {		
					objects[i].localScale = new Vector3 (Random.Range(sbboxMinSize.x, sbboxMaxSize.x), theHeight, Random.Range(sbboxMinSize.z, sbboxMaxSize.z));
					objects[i].localPosition = new Vector3(manager.nextPosition.x + Random.Range(0f,bbox.x), manager.nextPosition.y, Random.Range(i>0 ? objects[i-1].localPosition.z + 0.4f : 0f, manager.nextPosition.z + bbox.z));
				}
				break;
			case GenMode.MATCH_ORIGIN:
				Vector3 tmpScale = new Vector3 (Random.Range(bbox.x * 0.75f, bbox.x), Random.Range(manager.bboxMinSize.y, manager.bboxMaxSize.y), Random.Range(bbox.z * 0.75f, bbox.z));
				Vector3 tmpPos = new Vector3(manager.nextPosition.x + Random.Range(bbox.x * 0.25f,bbox.x * 0.75f), manager.nextPosition.y, manager.nextPosition.z + Random.Range(bbox.z * 0.25f, bbox.z * 0.75f));
				for( var i = 0; i < numObjects && tmpScale.y < bbox.y && tmpScale.x > bbox.x * 0.15f && tmpScale.z > bbox.z * 0.15f ; tmpScale += new Vector3(-0.2f,0.2f,-0.2f), i++ ) {
					if( i != 0 ) {
						objects[i].localScale = new Vector3 (Random.Range(bbox.x * 0.15f, tmpScale.x), Random.Range(tmpScale.y, bbox.y), Random.Range(bbox.z * 0.15f, tmpScale.z));
					}
					else {
						objects[i].localScale = tmpScale;
					}
					tmpScale = objects[i].localScale;
					objects[i].localPosition = tmpPos;
				}
				break;
			// Each box gets sides of 0.01 to 0.05 and a random spot inside the bounding size,
			// measured from the row's start.
			case GenMode.ISLANDS:
				for( var i = 0; i < numObjects; i++) {
					objects[i].localScale =  new Vector3 (Random.Range(1f,5f)*0.01f, Random.Range (1f,5f)*0.01f, Random.Range(1f,5f)*0.01f);
					objects[i].localPosition = new Vector3(manager.nextPosition.x + Random.Range(0f, bbox.x),
					                                       manager.nextPosition.y + Random.Range(0f, bbox.y), 
					                                       manager.nextPosition.z + Random.Range(0f, bbox.z));
				}
				break;
			} 
	}
}
