using System;
using UnityEngine;

public class Replay : MonoBehaviour
{
}
