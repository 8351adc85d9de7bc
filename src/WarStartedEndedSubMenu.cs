using System;
using UnityEngine;

public class WarStartedEndedSubMenu : SubMenuBase
{
}
