// Stands in for Unity's Rendering package API: a volume and its profile as plain holders.
using UnityEngine;

namespace UnityEngine.Rendering {
    public class VolumeProfile : ScriptableObject { }

    public class Volume : Behaviour {
        public VolumeProfile profile;
    }
}
