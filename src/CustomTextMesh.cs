/*
 * Renders text either by forwarding it to a TextMesh on the same object or by building a mesh with
 * one quad per character from a CustomFont. The text property stores the value and calls SetText,
 * which applies case conversion and picks between the two paths. In the TextMesh path, it only
 * rescales the material's dirt texture to match the main texture. UpdateText moves a caret across
 * each line and aligns every finished line horizontally. It then shifts the whole block for the
 * chosen anchor and keeps a centre offset for GetCenterPosition.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class CustomTextMesh : MonoBehaviour
{
	public string defaultText;
	
	public CustomFont customFont;
	public float size = 10.0f;
	public float spaceMultiplier = 1.0f;
	public float lineSpacing;
	public float characterSpacing;
	public TextAnchor anchor = TextAnchor.MiddleCenter;
	public TextAlignment align = TextAlignment.Center;
	public CustomTextCase textCase;

	private List<Character> chars;
	private MeshFilter meshFilter;
	private Mesh mesh;
	/// <summary>
	/// Caret in local mesh units: x grows with each glyph, and y drops by one line advance at each
	/// newline.
	/// </summary>
	private Vector3 karetka = Vector3.zero;
	private Vector3 centerOffset = Vector3.zero;

	public string text{
		get{
			return text_local;
		}
		set{
			// The raw value is stored first, then SetText overwrites it with the case-converted
			// text.
			text_local = value;
			SetText(text_local);
		}
	}
	private float previousSize = 0;
	private float previousLineSpacing = 0;
	private float previousCharacterSpacing;
	private TextAnchor previousAnchor;
	private TextMesh textMesh;
	private string text_local;
	private Texture textureDirt;

	void Awake()
	{
		text_local = defaultText;
		
		textMesh = gameObject.GetComponent<TextMesh>();
		
		// The dirt texture is read once here from the shared material and later rescaled in
		// SetText.
		if(renderer.sharedMaterial && renderer.sharedMaterial.HasProperty("_DirtTex") )
		{
			textureDirt = renderer.sharedMaterial.GetTexture( "_DirtTex" );
		}
	}
	
	//real time
	void Start()
	{
		// A mesh is built only when no TextMesh is present. That path also assigns the font
		// material when the renderer has none.
		if(!textMesh)
		{
			chars = customFont.chars;
			if (!renderer.sharedMaterial)
			{
				renderer.sharedMaterial = customFont.material;
			}
			renderer.sharedMaterial.mainTexture.mipMapBias = -.75f;
			if(!mesh)
			{
				mesh = new Mesh();
				meshFilter = GetComponent<MeshFilter>();
				UpdateText();
			}
		}else
		{

		}
	}
	
	public void SetText(string txt)
	{
		if(textCase == CustomTextCase.Lower)
		{
			txt = txt.ToLower();
		}
		else if(textCase == CustomTextCase.Upper)
		{
			txt = txt.ToUpper();
		}
		
		if(textMesh)
		{
			Texture textureMain = renderer.sharedMaterial.mainTexture;
			
			if(textureDirt != null)
			{
				// Matches dirt tiling to the main texture. For example, a 512×256 main texture
				// over a 256×256 dirt texture gives a scale of (2, 1).
				Vector2 vScale = new Vector2( (float)textureMain.width / (float)textureDirt.width, (float)textureMain.height / (float)textureDirt.height );
			
				renderer.sharedMaterial.SetTextureScale( "_DirtTex", vScale );
			}
				
			textMesh.text = text_local = txt;
		}
		else
		{
			text_local = txt;
			UpdateText();
		}
	}
	
	[ContextMenu("Update Text")]
	void UpdateText()
	{
		if(!meshFilter)
		{	
			// Falls back to defaultText when UpdateText runs before Awake, such as from the
			// context menu.
			if(text_local == null) text_local = defaultText;
			meshFilter = GetComponent<MeshFilter>();
		}
		
		if(!meshFilter)
		{
			return;
		}
		
		// Glyph positions come from customFont itself; this copy is used later only for
		// chars[0].offset_y.
		chars = customFont.chars;
					
		if(!mesh){
			mesh = new Mesh();
			meshFilter = GetComponent<MeshFilter>();
		}

		mesh.Clear();

		List<Vector3> Vertices = new List<Vector3>();
		List<Vector3> CenteredVertices = new List<Vector3>();
		List<Vector3> Normals = new List<Vector3>();
		List<Color> Colors = new List<Color>();
		List<Vector2> UVs = new List<Vector2>();
		List<int> Triangles = new List<int>();
		
		Vector3 VertexTemp = Vector3.zero;
		Vector2 UvTemp = Vector2.zero;
		karetka = Vector3.zero;
		Vector3 normal = -Vector3.forward;
		Vector3 centerOffset = Vector3.zero;
		int lastTriangle = 0;	 
		int lastLine = 0;
		float longestLine = 0;
		
		string strText = text_local;

		for (int i = 0; i < strText.Length; i++)
		{
			// A newline is also looked up, so its glyph or the fallback glyph must exist, because
			// its offset_y feeds the line advance.
			Character ch = customFont.FindCharacter(strText[i]);
			if (strText[i] == '\n')
			{

				if(align == TextAlignment.Center){
					
					centerOffset = -0.5f*Vector3.right;
				}else if(align == TextAlignment.Right)
				{
					
					centerOffset = -1.0f*Vector3.right;
				}else
				{
					
					centerOffset = Vector3.zero;
				}
				
				for (int j = lastLine; j < Vertices.Count; j++)
				{
					Vertices[j] += centerOffset * karetka.x;
				}
				
				longestLine = Mathf.Max(karetka.x, longestLine);
				lastLine = Vertices.Count;

				karetka.x = 0;
				// Each line moves down by lineSpacing plus the newline glyph's y offset.
				karetka.y -= lineSpacing + ch.offset_y * 1.0f;
			}
			else
			{
				
				// The space glyph's gap, including characterSpacing, is scaled by spaceMultiplier.
				float offset_x = ch.offset_x + characterSpacing;

				if (ch.id == 32)
				{
					offset_x *= spaceMultiplier;
				}

				centerOffset = new Vector3(offset_x, -ch.offset_y, 0);

				// Corners (0,0), (1,0), (1,-1) and (0,-1) are scaled by the glyph size, shifted by
				// its offsets, multiplied by size and added to the caret. For example, w 0.1, h
				// 0.2, offset (0.01, -0.02) and size 10 put corner (1,-1) at (1.1, -2.2).
				VertexTemp = new Vector3(0,0,0);
				VertexTemp.x *= ch.w;
				VertexTemp.y *= ch.h;
				VertexTemp += centerOffset;
				Normals.Add(normal);
				Vertices.Add(karetka + VertexTemp*size);
				
				VertexTemp = new Vector3(1,0,0);
				VertexTemp.x *= ch.w;
				VertexTemp.y *= ch.h;
				VertexTemp += centerOffset;
				Normals.Add(normal);
				Vertices.Add(karetka + VertexTemp*size);
				
				VertexTemp = new Vector3(1,-1,0);
				VertexTemp.x *= ch.w;
				VertexTemp.y *= ch.h;
				VertexTemp += centerOffset;
				Normals.Add(normal);
				Vertices.Add(karetka + VertexTemp*size);
				
				VertexTemp = new Vector3(0,-1,0);
				VertexTemp.x *= ch.w;
				VertexTemp.y *= ch.h;
				VertexTemp += centerOffset;
				Normals.Add(normal);
				Vertices.Add(karetka + VertexTemp*size);
				
				// The UVs run from the glyph's top-left (x, y) rightward by u and downward by v,
				// in the same corner order as the vertices.
				UvTemp = new Vector2(ch.x, ch.y);
				UVs.Add(UvTemp);
				UvTemp = new Vector2(ch.x + ch.u, ch.y);
				UVs.Add(UvTemp);
				UvTemp = new Vector2(ch.x + ch.u, ch.y - ch.v);
				UVs.Add(UvTemp);
				UvTemp = new Vector2(ch.x, ch.y - ch.v);
				UVs.Add(UvTemp);

				// Each quad uses two triangles, 0-1-2 and 0-2-3, and the base index moves up by 4
				// per glyph.
				Triangles.Add(lastTriangle);
				Triangles.Add(lastTriangle+1);
				Triangles.Add(lastTriangle+2);
				
				Triangles.Add(lastTriangle);
				Triangles.Add(lastTriangle+2);
				Triangles.Add(lastTriangle+3);
				
				karetka += Vector3.right*size*(ch.w+offset_x);
				lastTriangle+=4;
			}
		}
		
		// Only text containing a newline aligns its last line here. Single-line text gets its
		// horizontal shift from the anchor switch instead.
		if(lastLine > 0)
		{		
			
			if(align == TextAlignment.Center){			
				centerOffset = -0.5f*Vector3.right;
			}else if(align == TextAlignment.Right)
			{		
				centerOffset = -1.0f*Vector3.right;
			}else
			{				
				centerOffset = Vector3.zero;
			}
			
			for (int j = lastLine; j < Vertices.Count; j++)
			{
				Vertices[j] += centerOffset * karetka.x;
			}
		}
						
		longestLine = Mathf.Max(karetka.x, longestLine);
		
		centerOffset = Vector3.zero;
		
		// Vertical anchoring uses multiples of chars[0].offset_y: 0 for upper, 1 for middle and 2
		// for lower. An empty glyph list makes chars[0] throw.
		float top = 0;
		float middle = 2;
		float baseline = 1;
		
		switch (anchor)
		{
		case TextAnchor.MiddleLeft:
			centerOffset.y = baseline*size*chars[0].offset_y;
			// karetka.y is zero or negative after newlines, so subtracting half of it raises
			// middle-anchored text by half the height of its line advances.
			centerOffset.y -= karetka.y/2;
			break;
		case TextAnchor.MiddleCenter:
			centerOffset.x = -0.5f*longestLine;
			centerOffset.y = baseline*size*chars[0].offset_y;
			centerOffset.y -= karetka.y/2;
			break;
		case TextAnchor.MiddleRight:
			centerOffset.x = -1.0f*longestLine;
			centerOffset.y = baseline*size*chars[0].offset_y;
			centerOffset.y -= karetka.y/2;
			break;
		case TextAnchor.LowerLeft:
			centerOffset.y = middle*size*chars[0].offset_y;
			centerOffset.y -= karetka.y/1;
			break;
		case TextAnchor.LowerCenter:
			centerOffset.x = -0.5f*longestLine;
			centerOffset.y = middle*size*chars[0].offset_y;
			centerOffset.y -= karetka.y/1;
			break;
		case TextAnchor.LowerRight:
			centerOffset.x = -1.0f*longestLine;
			centerOffset.y = middle*size*chars[0].offset_y;
			centerOffset.y -= karetka.y/1;
			break;
		case TextAnchor.UpperLeft:
			centerOffset.y = top*size*chars[0].offset_y;
			break;
		case TextAnchor.UpperCenter:
			centerOffset.x = -0.5f*longestLine;
			centerOffset.y = top*size*chars[0].offset_y;
			break;
		case TextAnchor.UpperRight:
			centerOffset.x = -1.0f*longestLine;
			centerOffset.y = top*size*chars[0].offset_y;
			break;
		}
		
		
		centerOffset.y -= lineSpacing*size * chars[0].offset_y; 
	
		// For multi-line text, the anchor's x shift is dropped because every line was already
		// aligned on its own.
		if(lastLine>0)
		{
			centerOffset.x = 0;
		}
				
		for (int j = 0; j < Vertices.Count; j++)
		{
			Vertices[j] += centerOffset;
		}
		
		// Empty text leaves the mesh cleared with no geometry assigned.
		if(Vertices.Count > 0)
		{
			mesh.vertices = Vertices.ToArray();
			if(Normals.Count > 0)mesh.normals = Normals.ToArray();
			if(Colors.Count > 0)mesh.colors = Colors.ToArray();
			if(UVs.Count > 0)mesh.uv = UVs.ToArray();
			mesh.triangles = Triangles.ToArray();
			mesh.RecalculateBounds();
			mesh.RecalculateNormals();
		}
		
		// The stored centre keeps only the anchor's x shift plus half the caret. GetCenterPosition
		// adds it to the world position without applying the object's rotation or scale.
		centerOffset.y = 0;
		this.centerOffset = centerOffset + karetka/2.0f;

		meshFilter.mesh = mesh;
	}
			
	public Vector3 GetCenterPosition()
	{
		return transform.position + centerOffset;
	}
}
