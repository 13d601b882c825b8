// Stand-in for spine-unity: only the members this game calls. The components advance their AnimationState
// in Update with Time.deltaTime, as spine-unity does; nothing is rendered.
using Spine;
using UnityEngine;

namespace Spine.Unity
{
    /// <summary>The skeleton asset; a blank one (what a component holds when no asset is set) has no animations.</summary>
    public class SkeletonDataAsset : UnityEngine.Object
    {
        SkeletonData skeletonData;

        public SkeletonData GetSkeletonData(bool quiet) => skeletonData ?? (skeletonData = new SkeletonData());
    }

    public class SkeletonRenderer : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset = new SkeletonDataAsset();

        public SkeletonDataAsset SkeletonDataAsset => skeletonDataAsset;
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        Spine.AnimationState state;

        public Spine.AnimationState AnimationState =>
            state ?? (state = new Spine.AnimationState(new AnimationStateData(skeletonDataAsset?.GetSkeletonData(true))));

        void Update() { state?.Update(Time.deltaTime); }
    }

    public class SkeletonGraphic : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset = new SkeletonDataAsset();
        Spine.AnimationState state;

        public Spine.AnimationState AnimationState =>
            state ?? (state = new Spine.AnimationState(new AnimationStateData(skeletonDataAsset?.GetSkeletonData(true))));

        void Update() { state?.Update(Time.deltaTime); }
    }
}

namespace Spine.Unity.AnimationTools
{
    // The namespace holds spine-unity's animation helpers; the game imports it and calls none of them.
    internal static class NamespaceAnchor { }
}
