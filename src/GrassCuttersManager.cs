/*
 * Keeps a static registry of GrassCutter instances keyed by hash code. It can make every
 * registered cutter cut at once through a coroutine hosted on the first one.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public static class GrassCuttersManager
{
  public static void Register(GrassCutter cutter)
  {
    // Only play-mode cutters are kept. TryAdd leaves an existing entry in place if the key is
    // already present.
    if(Application.isPlaying)
      _cutters.TryAdd(cutter.GetHashCode(), cutter);
  }

  public static void Unregister(GrassCutter cutter)
  {
    _cutters.Remove(cutter.GetHashCode());
  }
  
  public static void CutAllGrass()
  {
    if(_cutters.Count == 0)
      return;
    // The coroutine runs on the first cutter, so disabling or destroying that object stops it.
    _cutters.First().Value.StartCoroutine(CutGrass());
  }
  private static IEnumerator CutGrass()
  {
    // Waits three frames before cutting.
    yield return null;
    yield return null;
    yield return null;
    foreach (var reg in _cutters)
    {
      reg.Value.CutSphereGrass();
    }
  }

  private static Dictionary<int, GrassCutter> _cutters = new Dictionary<int, GrassCutter>();
}
