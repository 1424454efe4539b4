// Stand-in for the SRP core's volume framework (UnityEngine.Rendering): a volume's profile keeps its override components and their active flags.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    /// <summary>
    /// Lacks the None = 1 member of Unity's MSAASamples.
    /// </summary>
    public enum MSAASamples
    {
        MSAA2x = 2,
        MSAA4x = 4,
        MSAA8x = 8
    }

    public class VolumeComponent : ScriptableObject
    {
        public bool active = true;
    }

    public sealed class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();

        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            foreach (VolumeComponent item in components)
            {
                if (item != null && item.GetType() == typeof(T))
                {
                    component = (T)item;
                    return true;
                }
            }
            component = null;
            return false;
        }
    }

    public class Volume : MonoBehaviour
    {
        public VolumeProfile sharedProfile;

        VolumeProfile _profile;

        public VolumeProfile profile
        {
            get
            {
                if (_profile == null)
                {
                    _profile = ScriptableObject.CreateInstance<VolumeProfile>();
                    if (sharedProfile != null)
                    {
                        foreach (VolumeComponent item in sharedProfile.components)
                        {
                            _profile.components.Add(Instantiate(item));
                        }
                    }
                }
                return _profile;
            }
            set => _profile = value;
        }
    }
}
