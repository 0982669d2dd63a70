/*
 * Loads saved data in Awake, so it runs before this object's Start.
 */
using UnityEngine;

public class BDataLoader : MonoBehaviour
{
	private void Awake()
	{
		SaveLoadManager.Load();
	}
}
