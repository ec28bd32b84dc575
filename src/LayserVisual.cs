using UnityEngine;

namespace Digger
{
	/// <summary>
	/// Exposes the beam line and the beam head that Digger.UpdateLayser places each frame.
	/// </summary>
	public class LayserVisual : GearVisual {
		[SerializeField]
		private LineRenderer _lineRenderer;
		[SerializeField]
		private GameObject _layserHead;

		public LayserVisual()
		{

		}

		public LineRenderer GetLineRenderer()
		{
			return _lineRenderer;
		}

		public GameObject GetLayserHead()
		{
			return _layserHead;
		}
	}
}
