/*
 * Reuses GameObjects cloned from one prefab. Idle instances wait in a linked list. Acquire takes
 * the first one and reactivates it, and Release deactivates an object, detaches it from its parent
 * and appends it. An optional initializer runs on every Acquire to copy state from a mimic object,
 * which is the prefab unless one is passed. Fill pre-creates instances either at once or spread
 * across frames as a coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ObjectPool {

	public delegate void PoolInitializer( GameObject _self, GameObject _mimic );

	private readonly Func<GameObject> creator;
	private readonly PoolInitializer initializer;
	private readonly GameObject defaultMimic;
	private readonly LinkedList<GameObject> pool = new LinkedList<GameObject>();

	public ObjectPool( GameObject _prefab, PoolInitializer _initializer ) {
		if( _prefab == null ) {
			throw new Exception( "Need a prefab to make the gameobject" );
		}

		// Instances are made through this closure, so the pool grows only when Fill runs or
		// Acquire finds the pool empty.
		this.creator     = () => GameObject.Instantiate( _prefab );
		this.initializer = _initializer;
        this.defaultMimic = _prefab;
	}

    static public void NoOpReset( GameObject _self, GameObject _mimic ) {}
    static public void ScaleAndRotationReset( GameObject _self, GameObject _mimic ) {
        _self.transform.localScale = _mimic.transform.localScale;
        _self.transform.rotation = _mimic.transform.rotation;
    }

    static private Transform poolParent {
        get {
            var _p = GameObject.Find( "Pool" );
            if( _p == null ) _p = new GameObject( "Pool" );
            return _p.transform;
        }
    }
	
	public void Clear() {
        if( pool.Count > 0 ) {
    		for( LinkedListNode<GameObject> _node = pool.First; _node != null; _node = _node.Next ) {
                GameObject.Destroy( _node.Value );
            }
            pool.Clear();
        }
	}

	public void Fill( int _count ) {

		Clear();

		for( int _i = 0; _i < _count; _i++) {
			// New instances go through Release so they start inactive and unparented, like
			// returned ones.
			Release( creator() );
		}
	}

	/// <summary>
	/// Yields one frame after every _yieldEvery creations; for example, Fill(10, 3) yields after
	/// the 3rd, 6th and 9th instance. A _yieldEvery of zero or less never yields.
	/// </summary>
	public IEnumerator Fill( int _count, int _yieldEvery ) {

        if( pool.Count > 0 ) {
            foreach( GameObject _item in pool ) {
                GameObject.Destroy( _item );
            }
            pool.Clear();
        }

		int _counter = 0;
		for( int _i = 0; _i < _count; _i++) {
			Release( creator() );

			_counter++;
			if( _counter == _yieldEvery ) {
				yield return null;
				_counter = 0;
			}
		}
	}

	public GameObject Acquire() {
		return Acquire( defaultMimic );
	}

	public GameObject Acquire( GameObject _mimic ) {

		if( pool.Count == 0 ) {
			Release( creator() );
		}

		GameObject _result = pool.First.Value;
		pool.RemoveFirst();

		// Unity compares destroyed objects equal to null, so an entry destroyed while pooled is
		// dropped and the call retries. Once the pool is empty, the retry creates a fresh
		// instance.
		if( _result == null ) {
			return Acquire( _mimic );
		}

		_result.SetActive( true );

		if( initializer != null ) {
            initializer( _result, _mimic );
        }

		return _result;
	}

	public void Release( GameObject _item ) {
		// Null and already-pooled objects are ignored, so releasing twice never queues duplicates;
		// the Contains check walks the whole list.
		if( _item != null && !pool.Contains( _item ) ) {
			pool.AddLast( _item );
			_item.SetActive( false );
			_item.transform.SetParent( null );
		}
	}

	public int Count { get { return pool.Count; } }

}
