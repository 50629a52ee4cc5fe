/*
 * Fills a ground segment that leapfrogs forward. Once the segment is offset behind the camera, it
 * moves two widths ahead and Recycle rebuilds it. Recycle destroys the old instances and reads
 * difficulty from Player. It then places obstacles, houses and collectables as children, in that
 * order, because the number of houses sets the number of collectables. Static offsets carry
 * leftover spacing from one segment to the next. A shared luck value decides when an easy item
 * replaces a random pick.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(BoxCollider2D))]
public class GroundShift : MonoBehaviour {
	public float offset;
	public GameObject obstacleSpawner;
	public Transform[] obstaclePrefabs;
	public GameObject collectableSpawner;
	public Transform[] collectablePrefabs;
	public Transform groundToy;
	public GameObject houseSpawner;
	public Transform[] housePrefabs;
	public Transform iceRink;

	public Player _player;

	private float _width;
	private List<Transform> _instantiated;
	private float _difficulty;
	private int _housesCount;

	private static float _obstacleStepOffset;
	private static float _houseStepOffset;
	/// <summary>
	/// Shared by all segments. Luck drifts randomly on each recycle and rises with every normal
	/// pick. When it exceeds difficulty, the next item is the easy one (groundToy or
	/// housePrefabs[0]) and luck is reset to between -0.5 and 0.1.
	/// </summary>
	private static float _luck = 0;

	private float _minHouseStep = 4.35f;

	void Awake(){
		_instantiated = new List<Transform> ();
		_width = GetComponent<BoxCollider2D>().size.x;
		_obstacleStepOffset = 0f;
		_houseStepOffset = 0f;

		// Every segment's Awake resets the shared values, so a scene starts with zero offsets and
		// luck at -1.
		_luck = -1f;
		// Start items use four houses' worth of collectable slots but place no houses, and
		// _difficulty is still 0 here.
		InitStartItems();
	}
	void Start () {
	}

	void Update () {
		if(transform.position.x + offset < Camera.main.transform.position.x){
			transform.position = new Vector2(transform.position.x + _width * 2, transform.position.y);
			Recycle();
		}
	}

	void Recycle(){
		foreach(Transform obj in _instantiated)
			Destroy(obj.gameObject);
		_instantiated.Clear();
		_difficulty = _player.GetDifficulty();

		_luck += Random.Range(-0.1f, 0.1f);

		//rink
		iceRink.localPosition = new Vector2(Random.Range(1, _width - 1), iceRink.localPosition.y);

		InitObstacles();
		InitHouses();
		InitCollectables();
	}


	void InitStartItems(){
		_housesCount = 4;
		InitCollectables();
		InitObstacles();
	}

	void InitObstacles(){
		Transform prefab;
		// Prefab index window: with 5 prefabs and difficulty 0.5, min = round(1.5) = 2 and max =
		// round(3.5) = 4, so index 2 or 3 is chosen; higher difficulty moves the window toward the
		// end of the array.
		int min = Mathf.RoundToInt(obstaclePrefabs.Length * 0.6f * _difficulty);
		int max = Mathf.RoundToInt(obstaclePrefabs.Length * 0.4f + _difficulty * obstaclePrefabs.Length*0.6f);
		float offset = _obstacleStepOffset;
		float step = 0f; //the distance between items
		// Spacing shrinks toward plain jumpDistance as difficulty rises. With jumpDistance 3.5 at
		// difficulty 0, minStep is 5.6 and maxStep is 15.6.
		float minStep = _player.jumpDistance + _player.jumpDistance * 0.6f * (1f - _difficulty);
		float maxStep = minStep + 5f + 5f * (1f - _difficulty);
		// Keeps stepping until a step passes the segment width; the item for that last step is not
		// placed.
		while (true) {
			//the more difficulty the faster player so we need some distance
			step = Random.Range (minStep, maxStep);
			offset += step;
			if(offset > _width){
				// Stores the last placed item's position relative to the segment's end, a value of
				// zero or less, so the next segment measures its first step from that item.
				// Example: width 20, last item at 18 and a step of 5 give offset 23; the stored
				// value is -2.
				_obstacleStepOffset = offset - step - _width; //need for balance
				break;
			}
			if(_luck > _difficulty){
				_luck = Random.Range(-0.5f, 0.1f);
              	prefab = groundToy;
			}else{
				_luck +=0.05f;
				prefab = obstaclePrefabs[Random.Range(min, max)];
			}
			_instantiated.Add( (Transform)Instantiate(
				prefab, new Vector2(transform.position.x + offset, obstacleSpawner.transform.position.y), Quaternion.identity, transform) 
			);
		}
	}


	void InitHouses(){
		_housesCount = 0;
		Transform prefab;
		int min = Mathf.RoundToInt(housePrefabs.Length * 0.6f * _difficulty);
		int max = Mathf.RoundToInt(housePrefabs.Length * 0.4f + housePrefabs.Length*_difficulty*0.6f);
		float offset = _houseStepOffset;
		float step = 0f; //the distance between items
		// House spacing at difficulty 0: minStep is 4.35 + 2.61 = 6.96 and maxStep is 8.7 + 8.7 =
		// 17.4.
		float minStep = _minHouseStep + _minHouseStep * 0.6f * (1f - _difficulty);
		float maxStep = _minHouseStep*2 + _minHouseStep*2 * (1f - _difficulty);
		while (true) {
			step = Random.Range (minStep, maxStep);
			offset += step;
            if(offset > _width){
              _houseStepOffset = offset - step - _width; //need for balance
              break;
            }
            if(_luck > _difficulty){
              _luck = Random.Range(-0.5f, 0.1f);
              prefab = housePrefabs[0];
            }else{
              _luck+=0.02f;
              prefab = housePrefabs[Random.Range(min, max)];
            }
            // Counts the houses placed in this recycle; InitCollectables runs next and uses this
            // count.
            _housesCount++;
            _instantiated.Add( (Transform)Instantiate(
              prefab, new Vector2(transform.position.x + offset, houseSpawner.transform.position.y), Quaternion.identity, transform) 
            );
		}
	}
	void InitCollectables(){
		Transform prefab;
		int min = Mathf.RoundToInt(collectablePrefabs.Length * 0.6f * _difficulty);
		int max = Mathf.RoundToInt(collectablePrefabs.Length * 0.4f + collectablePrefabs.Length*_difficulty*0.6f);
		// Splits the width into housesCount + 1 slices and places one random collectable in each,
		// 1 to step units into its slice. Example: width 20 with 3 houses gives step 5 and four
		// collectables.
		float step = _width/ (_housesCount+1);
		float x = 0;
		for(int i = 0; i <= _housesCount; ++i){
			prefab = collectablePrefabs[Random.Range(min, max)];
			x = transform.position.x + step * i + Random.Range(1f, step);
			_instantiated.Add( (Transform)Instantiate(
              prefab, new Vector2(x, collectableSpawner.transform.position.y + Random.Range(-0.5f, 0.5f)), Quaternion.identity, transform) 
            );
		}
		
	}
}
