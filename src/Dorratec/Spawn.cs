/*
 * Labels each spawn point, in both edit and play mode, with its prefab name and team one unit
 * above it: red for team 0, blue otherwise.
 */
using UnityEngine;

namespace Dorratec
{
	[ExecuteInEditMode]
	public class Spawn : MonoBehaviour
	{
		public GameObject PREFAB;
		public int TEAM;
		public bool MAX_SP;
		
		void OnGUI()
		{
			if (PREFAB)
			{
				Vector3 sp = Utils.WorldToScreen(transform.position+new Vector3(0,1,0));
				Color col = Color.red;
				if (TEAM != 0)
				{
					col = Color.blue;
				}
				Utils.DrawString(sp.x, sp.y, PREFAB.name + ", " + TEAM.ToString(), col);
			}
		}
	}
}
