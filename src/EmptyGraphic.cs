/*
 * Image subclass that replaces its mesh with four identical vertices at (1,1,1), giving a
 * zero-area quad.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class EmptyGraphic : Image {

	protected override void OnFillVBO (List<UIVertex> vbo)
	{
		vbo.Clear();
		
		UIVertex vert;
		
		vert = default(UIVertex);
		vert.position = Vector3.one;
		vert.uv0 = Vector3.one;
		vbo.Add(vert);
		vbo.Add(vert);
		vbo.Add(vert);
		vbo.Add(vert);
	}

}
