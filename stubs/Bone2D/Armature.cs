// Stands in for Bone2D's Armature component (a 2D bone rig); src only references it and reads its sibling components.
using UnityEngine;

namespace Bone2D
{
    public class Armature : MonoBehaviour { }
}
