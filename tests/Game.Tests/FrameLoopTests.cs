/*
 * Drives a small scene through engine frames, expecting the compass at the tracked heading plus
 * offset and a timed marker gone between frames 30 and 32.
 */
using UnityEngine;
using Xunit;

public class FrameLoopTests : EngineTest
{
	[Fact]
	public void FrameLoopDrivesScriptsFromAwakeToUpdateAndTimers()
	{
		GameObject compass = new GameObject("CompassUnit");
		CompassRotate rotate = compass.AddComponent<CompassRotate>();
		Assert.Same(rotate, CompassRotate.main);

		GameObject wolf = new GameObject("Wolf");
		wolf.transform.eulerAngles = new Vector3(0, 90, 0);
		rotate.yOffset = 10;
		rotate.SetTrackByObject(wolf.transform);
		GameObject marker = new GameObject("Marker");
		marker.AddComponent<DestroyAfterXSeconds>().lifetimeInSeconds = 0.5f;

		Engine.Frame();
		// 90 from the wolf's heading plus yOffset 10.
		Assert.Equal(100f, compass.transform.eulerAngles.y, 3);
		// At 1/60 s a frame, 30 frames reach the marker's 0.5 s lifetime, so it must survive to
		// here and be gone two frames later.
		Engine.Frames(29);
		Assert.True(marker);
		Engine.Frames(2);
		Assert.False(marker);
		Assert.True(marker == null);
		Assert.Empty(Engine.Exceptions);
	}
}
