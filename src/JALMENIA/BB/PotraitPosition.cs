/*
 * Serializable grid cell that maps integer x and y coordinates to a UI position and a character
 * id.
 */
using UnityEngine;

namespace JALMENIA.BB
{
    [System.Serializable]
	 public class PotraitPosition
	{

		 public int x;
		 public int y;

		 public Vector2 pos;
		 public string characterId = "merkel";		
	}
}
