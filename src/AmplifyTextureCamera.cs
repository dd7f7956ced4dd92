/*
 * Adds a component menu entry for AmplifyTextureCameraBase and no members of its own.
 */
using UnityEngine;

[AddComponentMenu("Virtual Texturing/Amplify Texture Camera")]
public class AmplifyTextureCamera : AmplifyTextureCameraBase
{
}
