// Part of the Unity engine stand-in: layout components as plain state (children are not moved by them).
namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class GridLayoutGroup : EventSystems.UIBehaviour
	{
		public Vector2 cellSize { get; set; } = new Vector2(100, 100);
		public int constraintCount { get; set; } = 2;
	}

	[RequireComponent(typeof(RectTransform))]
	public class LayoutElement : EventSystems.UIBehaviour
	{
		public float minWidth { get; set; } = -1;
		public float minHeight { get; set; } = -1;
		public float preferredWidth { get; set; } = -1;
		public float preferredHeight { get; set; } = -1;
	}
}
