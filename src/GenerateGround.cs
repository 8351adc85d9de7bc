using System;
using UnityEngine;

public class GenerateGround : MonoBehaviour
{
}
