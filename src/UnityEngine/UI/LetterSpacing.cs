using UnityEngine;
using System.Collections.Generic;
using System;

namespace UnityEngine.UI
{
	/// <summary>
	/// Mesh modifier that adjusts the spacing between letters within a Text object.
	/// </summary>
	
	[AddComponentMenu("UI/Effects/Letter Spacing", 14)]
	public class LetterSpacing : BaseMeshEffect
	{
		/// <summary>
		/// Stored as a percentage of the font size, so 10 means one tenth of the font size per
		/// letter.
		/// </summary>
		[SerializeField]
		private float m_spacing;
		
		/// <summary>
		/// Gets or sets the letter spacing.
		/// </summary>
		/// <value>The letter spacing.</value>
		public float spacing
		{
			get { return m_spacing; }
			set { if (m_spacing == value) return; m_spacing = value; if (graphic != null) graphic.SetVerticesDirty(); }
		}
		
		protected LetterSpacing() {}
		
		public void ModifyVertices(List<UIVertex> verts)
		{			

			string[] lines;
			Vector3 offset;

			
			// Abort if effect is currently inactive
			if (!IsActive())
				return;
				
			// Fetch associated Text component and abort if none was found
			var text = GetComponent<Text>();
			if (text == null)
			{
				UnityEngine.Debug.LogWarning("LetterSpacing: Missing Text component");
				return;
			}

			// Splitting on newlines lets each line be centred or right-aligned on its own width.
			lines = text.text.Split('\n');

			// Convert spacing to a fraction of the font size
			var lineSpacing = spacing * text.fontSize / 100.0f;

			var offsetXFactor = 0f;

			var characterCounter = 0;
			
			// Fraction of the added width to shift back so alignment is kept: 0 for left, half for
			// centre, all for right.
			switch (text.alignment) {

				case TextAnchor.UpperLeft:
				case TextAnchor.MiddleLeft:
    			case TextAnchor.LowerLeft:
					offsetXFactor = 0f;
					break;

    			case TextAnchor.UpperCenter:
				case TextAnchor.MiddleCenter:
    			case TextAnchor.LowerCenter:
					offsetXFactor = 0.5f;
					break;

    			case TextAnchor.UpperRight:
				case TextAnchor.MiddleRight:
    			case TextAnchor.LowerRight:
					offsetXFactor = 1f;
					break;


			}


			for (var i = 0; i < lines.Length; i++) {
				var line = lines[i];

				// Example: a 5-letter centred line at 4 units per gap widens by 16, so every
				// letter shifts back 8.
				var lineOffset = (line.Length - 1) * lineSpacing * offsetXFactor;
				
				// For each character...
				for (var j = 0; j < line.Length; j++) {
					// Indices of first and last vertex for this character
					var start = characterCounter * 6 + 0;
					// Each character is two triangles, six vertices in the stream, all moved by
					// the same offset.
					var end = characterCounter * 6 + 1;

					var uvStart = characterCounter * 6 + 2;
					var uvEnd = characterCounter * 6 + 3;

					var vvStart = characterCounter * 6 + 4;
					var vvEnd = characterCounter * 6 + 5;

					// Break if we're somehow trying to access verts beyond the end of the list
					if (uvEnd > verts.Count - 1)
						return;
					
					// Copy vertices
					var vStart = verts[start];
					var vEnd = verts[end];

					var vUVStart = verts[uvStart];
					var vUVEnd = verts[uvEnd];

					var vVVStart = verts[vvStart];
					var vVVEnd = verts[vvEnd];

				
					// Calculate and apply offset
					offset = Vector3.right * (lineSpacing * j - lineOffset);
					vStart.position += offset;
					vEnd.position += offset;

					vUVStart.position += offset;
					vUVEnd.position += offset;

					vVVStart.position += offset;
					vVVEnd.position += offset;

					// Write back
					verts[start] = vStart;
					verts[end] = vEnd;

					verts[uvStart] = vUVStart;
					verts[uvEnd] = vUVEnd;

					verts[vvStart] = vVVStart;
					verts[vvEnd] = vVVEnd;

					characterCounter++;

				
				}



				// Skips the six vertices the stream holds for the newline character that ends this
				// line.
				characterCounter++;
			}
			
		

		}
		
		public override void ModifyMesh(VertexHelper vh)
		{
			// Leaves the mesh untouched when the effect is disabled.
			if (!IsActive())
				return;
			
			var verts = new List<UIVertex>();
			vh.GetUIVertexStream(verts);
			
			ModifyVertices(verts);
			
			// The mesh is rebuilt from the triangle stream, so the shifted vertices replace the
			// originals.
			vh.Clear();
			vh.AddUIVertexTriangleStream(verts);
		}
	
	}
}
