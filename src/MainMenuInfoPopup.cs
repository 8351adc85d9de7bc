using System;
using UnityEngine;

public class MainMenuInfoPopup : MonoBehaviour
{
}
