using System;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
}
