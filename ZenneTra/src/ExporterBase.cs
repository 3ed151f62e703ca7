/*
 * Declares an empty MonoBehaviour with no fields or methods of its own.
 */
using System.IO.Compression;
using UnityEngine;

public class ExporterBase : MonoBehaviour
{
}
