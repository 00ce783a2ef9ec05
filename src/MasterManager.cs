/*
 * Holds the battleMode flag, false until set, through a static Instance.
 */
using UnityEngine;

public class MasterManager : MonoBehaviour
{
	public static MasterManager Instance;

	public bool battleMode = false;

	void Awake()
	{
		Instance = this;
	}
}
