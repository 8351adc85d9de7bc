using System;
using UnityEngine;

public class TouchClicker : MonoBehaviour
{
}
