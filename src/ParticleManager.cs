using System;
using UnityEngine;

public class ParticleManager : MonoBehaviour
{
}
