/*
 * Parses a text layout asset into a list of glyph records and looks glyphs up by character code.
 * ParseLayout splits the text into key and value tokens. It reads the texture size, then fills one
 * Character per "char" entry with values divided by that size. It adds the entry when its "chnl"
 * key is reached. FindCharacter does a linear search and falls back to the glyph chosen by the
 * first character of unsupportedCharAs.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class CustomFont : MonoBehaviour
{
	public List<Character> chars = new List<Character>();
	public TextAsset Layout;
	public Material material;
	public float spaceSize = 0.1f;
	public string unsupportedCharAs = "?";
	public Character unknownCharacter;

	private float texture_width;
	private float texture_height;

	[ContextMenu("Parse Layout")]
	private void ParseLayout()
	{
		// Splitting on spaces, '=' and line breaks puts every value right after its key, so each
		// branch reads index i + 1. Runs of separators give empty tokens that match no key.
		char[] lineSeparater = new char[] { ' ', '=', '\r', '\n' };
		string[] layoutFile = Layout.text.Split(lineSeparater);

		chars.Clear();

		Character currentChar = null;

		for (int i = 0; i < layoutFile.Length; i++)
		{
			if (layoutFile[i] == "char")
			{
				currentChar = new Character();
			}

			if (layoutFile[i] == "scaleW")
			{
				// scaleW and scaleH have to come before any glyph fields. Until they are read, the
				// divisor is zero, and float division by zero gives infinity rather than throwing.
				texture_width = int.Parse(layoutFile[i + 1]);
			}

			if (layoutFile[i] == "scaleH")
			{
				texture_height = int.Parse(layoutFile[i + 1]);
			}

			if (currentChar != null)
			{
				if (layoutFile[i] == "id")
				{
					currentChar.id = int.Parse(layoutFile[i + 1]);
                    currentChar.ch = string.Empty;
                    currentChar.ch += (char)currentChar.id;
				}

				if (layoutFile[i] == "x")
				{
					currentChar.x = int.Parse(layoutFile[i + 1]) / texture_width;
				}

				if (layoutFile[i] == "y")
				{
					// V is flipped to a bottom-origin texture space. For example, y 64 in a
					// 256-high texture gives 1 - 0.25 = 0.75 as the glyph's top edge.
					currentChar.y = 1.0f - int.Parse(layoutFile[i + 1]) / texture_height;
				}

				if (layoutFile[i] == "width")
				{
					currentChar.u = int.Parse(layoutFile[i + 1]) / texture_width;
					currentChar.w = int.Parse(layoutFile[i + 1]) / texture_width * 1.0f;
				}

				if (layoutFile[i] == "height")
				{
					currentChar.v = int.Parse(layoutFile[i + 1]) / texture_height;
					currentChar.h = int.Parse(layoutFile[i + 1]) / texture_height * 1.0f;
				}

				if (layoutFile[i] == "xoffset")
				{
					// The space glyph, id 32, takes spaceSize as its horizontal offset instead of
					// the layout value.
					if (currentChar.id == 32)
					{
						currentChar.offset_x = spaceSize;
					}
					else
					{
						currentChar.offset_x = int.Parse(layoutFile[i + 1]) / texture_width;
					}
				}


				if (layoutFile[i] == "yoffset")
				{
					currentChar.offset_y = int.Parse(layoutFile[i + 1]) / texture_height * 1f;
				}

				if (layoutFile[i] == "xadvance")
				{
					currentChar.xadvance = int.Parse(layoutFile[i + 1]) / texture_width;
				}

				if (layoutFile[i] == "chnl")
				{
					// An entry is stored only when "chnl" appears, so any fields listed after it
					// would land on an entry already added.
					chars.Add(currentChar);
				}
			}
		}

		// With an empty unsupportedCharAs, this block is skipped, so unknownCharacter keeps its
		// previous value and the space offset is not set a second time. If several glyphs share
		// the id, the last one wins.
		if (unsupportedCharAs.Length > 0)
		{
			int unknownCharId = unsupportedCharAs[0];

			foreach (Character character in chars)
			{
				if (character.id == unknownCharId)
				{
					unknownCharacter = character;
				}

				if(character.id == 32)
				{
					character.offset_x = spaceSize;
				}
			}
		}
	}

	/// <summary>
	/// Returns the first glyph with a matching id. Otherwise it returns unknownCharacter, which can
	/// be null if it was never set.
	/// </summary>
	public Character FindCharacter(int val)
	{
		Character theChar = unknownCharacter;

		for (int i = 0; i < chars.Count; i++)
		{
			if (chars[i].id == val)
			{
				theChar = chars[i];
				break;
			}
		}

		return theChar;
	}
}
