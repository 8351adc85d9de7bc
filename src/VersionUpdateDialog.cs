using System;
using UnityEngine;

public class VersionUpdateDialog : MonoBehaviour
{
}
