using System;
using UnityEngine;

public class ProjectileController : MonoBehaviour
{
}
