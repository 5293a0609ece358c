// Stand-in for the Spine runtime (skeletal animation renderer): keeps the animation last set, draws nothing.
using System;

namespace Spine
{
	[Serializable] public class TrackEntry { public int trackIndex; public string animationName; public bool loop; }

	[Serializable] public class AnimationState
	{
		public TrackEntry current;
		/// <summary>
		/// Only records it; unlike Spine, nothing plays or completes.
		/// </summary>
		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop) =>
			current = new TrackEntry { trackIndex = trackIndex, animationName = animationName, loop = loop };
	}
}

namespace Spine.Unity
{
	public class SkeletonAnimation : UnityEngine.MonoBehaviour
	{
		public Spine.AnimationState state = new Spine.AnimationState();
		public Spine.AnimationState AnimationState => state ??= new Spine.AnimationState();
	}
}
