/*
 * Builds a font's character table from a glyph description text asset when run from the
 * component's context menu. The text is cut into tokens and walked by index. lineHeight and
 * charsCount are read, and the other header keys are skipped together with their value. Each
 * charId entry is read at fixed token offsets into a CharacterInfo whose UV and vertex rectangles
 * come from the parsed numbers, scaled by Skala. The collected characters replace the font's
 * table, and the TextMesh on the same object is reset to a sample string.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class Glyph2Font : MonoBehaviour {
	public TextAsset glyph;
	public Font font;
	public float Skala = 1f;
	
	[ContextMenu("Do it")]
	void Doit () {
		int lineHeight = 0;
		int charsCount = 0;
		var characters = new List<CharacterInfo>();
		var separators = new[] { '#', '(', '=', ' ', ')', ',' };
		// Each separator ends a token, so "lineHeight=32" yields "lineHeight" and "32", and
		// adjacent separators yield empty tokens; the runs of f++ below step over tokens at fixed
		// counts, so an entry must match that layout exactly.
		string[] fields = glyph.text.Split(separators);
		// f is advanced before each check, so the key read never passes the last token; unlisted
		// tokens only move f by one.
		for (int f = 0; f < fields.Length - 1;) {
			f++;
			if (fields[f] == "fontSize") {
				f++;
			} else if (fields[f] == "lineHeight") {
				f++;
				lineHeight = int.Parse(fields[f]);
			} else if (fields[f] == "baseLine") {
				f++;
			} else if (fields[f] == "textureWidth") {
				f++;
			} else if (fields[f] == "textureHeight") {
				f++;
			} else if (fields[f] == "charsCount") {
				f++;
				charsCount = int.Parse(fields[f]);
				font.characterInfo = new CharacterInfo[charsCount];
			} else if (fields[f] == "charId") {
				var uvTopLeft = Vector2.zero;
				var uvBottomRight = Vector2.zero;
				var glyphSize = Vector2.zero;
				int X = 0, Y = 0, fullWidth = 0, index = 0;
				f++;
				index = int.Parse(fields[f]);
				f++;
				f++;
				f++;
				f++;
				// Invariant culture keeps '.' as the decimal point whatever the machine's locale
				// is.
				uvTopLeft.x = float.Parse(fields[f], CultureInfo.InvariantCulture);
				f++;
				f++;
				uvTopLeft.y = float.Parse(fields[f], CultureInfo.InvariantCulture);
				f++;
				f++;
				f++;
				f++;
				f++;
				uvBottomRight.x = float.Parse(fields[f], CultureInfo.InvariantCulture);
				f++;
				f++;
				uvBottomRight.y = float.Parse(fields[f], CultureInfo.InvariantCulture);
				f++;
				f++;
				f++;
				f++;
				f++;
				glyphSize.x = float.Parse(fields[f], CultureInfo.InvariantCulture);
				f++;
				f++;
				glyphSize.y = float.Parse(fields[f], CultureInfo.InvariantCulture);
				f++;
				f++;
				f++;
				f++;
				X = int.Parse(fields[f]);
				f++;
				f++;
				f++;
				Y = int.Parse(fields[f]);
				f++;
				f++;
				f++;
				fullWidth = int.Parse(fields[f]);
				f++;

				var character = new CharacterInfo();
				character.index = index;
				
				character.uv.xMin = uvTopLeft.x;
				character.uv.xMax = uvBottomRight.x;
				
				character.uv.yMin = uvTopLeft.y;
				character.uv.yMax = uvBottomRight.y;

				// Example with Skala 2, X 10 and Y 4: (10 - 0.8, -4) * 2 gives a center of (18.4,
				// -8).
				character.vert.center = new Vector2(X - 0.8f, -Y) * Skala;
				// With glyphSize.x 12 and Skala 2 the width is (12 - 0.8) * 2 = 22.4.
				character.vert.width = (glyphSize.x - 0.8f) * Skala;
				character.vert.height = -(glyphSize.y) * Skala; //from top to botton! [y is inverted]
				
				character.width = (fullWidth - 0.8f) * Skala;

				characters.Add(character);
			} 
		}
		// Only the parsed charId entries end up in the font, in the order they appear in the text.
		font.characterInfo = characters.ToArray();
		
		//Fix TextMesh
		var txt = GetComponent<TextMesh>();
		// Clearing first makes the next assignment a change even when the sample text is already
		// set, so the TextMesh always receives a new value.
		txt.text = string.Empty;
		txt.text = "ABCDEFGHUJKLMNOPRTQW1234567890ŚĆĘÓŁ_简体中文开始游戏高分排行榜选项工作人员帮助退出难度模式容易敌较少低的任务指标等一般困更多下关返回择你战机速：慢防护好快差STAGE LC<N>12345678点数单发射击联导弹激光URVIO改变语言声音乐效BM:接受P是否？K!×{0}额外加总得卡X结束级别完成未FHDY%不错可以很非常极了上天眷顾个质被救制和创意监主程序设计师&amp;市场营销量保证附试验()";
	}
}
