using System;
using UnityEngine;

public class ResourceGUI : MonoBehaviour
{
}
