/*
 * Plain pairing of a callback with an integer priority, with no behaviour.
 */
using System;
using UnityEngine;

public class SinglePioritizedAction
{
  public Action Action;
  public int Piority;
}
