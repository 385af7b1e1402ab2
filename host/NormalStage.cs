// What a normal stage scene (every Stage_N but the intro and the bonus stages) holds beyond the common
// stage parts: the camera's scroll and the stage's end.
using UnityEngine;

namespace Host
{
	static partial class Scenes
	{
		// The stage's length along the flight and the camera's scroll speed over it.
		const float STAGE_LENGTH = 100f;
		const float SCROLL_SPEED = 4f;

		static void NormalStage(StageParts coParts)
		{
			coParts.Camera.Speed = SCROLL_SPEED;
			// The end marker: the camera reaching it ends the stage.
			GameObject goEnd = Kit.Root("LevelEnder");
			goEnd.transform.position = new Vector3(0f, 0f, STAGE_LENGTH);
			coParts.Stage.LevelEnder = goEnd;
		}
	}
}
