using System;
using UnityEngine;

public class ParticleSetInactive : MonoBehaviour
{
}
