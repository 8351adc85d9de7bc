using System;
using UnityEngine;

public class EditorController : MonoBehaviour
{
}
