/*
 * Looks up named points set in the inspector. GetPosition returns the world position of the first
 * holder whose caption equals the argument, or a zero vector when none matches.
 */
using UnityEngine;
using CALRALIO.Ngui;
using System.Linq;

public class PanelPositionsHolder : Panel {

	#region INSPECTOR
	[SerializeField]
	private PointHolder[] pointHolders;

	#endregion

	protected override void InitializeInherit()
	{
		
	}

	public Vector3 GetPosition(string caption)
	{
		PointHolder pointHolder = pointHolders.FirstOrDefault(holder=>holder.caption == caption);
		return pointHolder != null ? pointHolder.point.position : new Vector3();
	}

	[System.Serializable]
	private class PointHolder
	{
		#region INSPECTOR
		[SerializeField]
		internal string caption;

		[SerializeField]
		internal Transform point;
		#endregion
	}
}
