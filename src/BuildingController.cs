using System;
using UnityEngine;

public class BuildingController : MonoBehaviour
{
}
