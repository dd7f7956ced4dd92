/*
 * Empty MonoBehaviour with no fields or behaviour of its own.
 */
using UnityEngine;
using System.Xml.Serialization;

public class DataExporter : MonoBehaviour
{
}
