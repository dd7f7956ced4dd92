// Stand-in for the Amplify Texture package's AmplifyTextureCameraBase: the camera side of its virtual
// texturing. Nothing is streamed or drawn here; the component only exists.
using UnityEngine;

public class AmplifyTextureCameraBase : MonoBehaviour
{
}
