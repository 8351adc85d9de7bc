using System;
using UnityEngine;

public class IsometricCameraJalvovik : MonoBehaviour
{
}
