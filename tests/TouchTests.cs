/*
 * A scripted touch reaches PlayerTouchController and the starter arrow. Here 160 pixels right of
 * the centre come out as 1.6 world units.
 */
using UnityEngine;
using Xunit;

public class TouchTests {
	[Fact]
	public void AHostTouchReachesThePressPanAndReleaseDelegates() {
		Player player = new Player("0.2 press 540 960; 0.4 move 700 960; 0.6 release");
		player.Start("Level_Infinite");
		StarterArrow arrow = Object.FindObjectOfType<StarterArrow>();
		player.Run(0.3f);
		Assert.True(PlayerTouchController.GetIsTouching());
		Assert.Equal(0f, PlayerTouchController.GetPressedPos().x, 3);
		player.Run(0.2f);
		Assert.Equal(1.6f, PlayerTouchController.GetPressedPos().x, 3);
		Assert.Equal(1.6f, arrow.transform.position.x, 3);
		player.Run(0.2f);
		Assert.False(PlayerTouchController.GetIsTouching());
		// Release clears the touch and the pressed position, and the arrow drifts back within a
		// second.
		Assert.Equal(Vector3.zero, PlayerTouchController.GetPressedPos());
		player.Run(1f);
		Assert.True(arrow.transform.position.x < 1.6f);
	}
}
