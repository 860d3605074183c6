/*
 * Copies the inspector-set level, index and side into a WallCoverModel on Awake, and binds it to
 * the WallCoverController on the same object.
 */
using UnityEngine;

namespace NorraRo.InGame.Wall
{
	[System.Serializable]
	public class WallModelInspactor : MonoBehaviour
	{
		public int Level;
		public int Index;
		public WallPositionType PositionType;

		public WallCoverModel Model = new WallCoverModel();

		void Awake()
		{
			init();
		}

		void init()
		{
			Model.Binder.Controller = gameObject.GetComponent<WallCoverController>();
			Model.PositionType.AsEnum = PositionType;
			Model.Level.AsInt = Level;
			// Size is the sprite texture's pixel width and height.
			Texture2D _texture2d = gameObject.GetComponent<SpriteRenderer>().sprite.texture;
			Model.Size.AsVector = new Vector2(_texture2d.width, _texture2d.height);
			// Set after PositionType, because this assignment triggers the handler that reads it.
			Model.InitialPosition.AsVector = transform.localPosition;
			Model.Index.AsInt = Index;
		}
	}
}
