using System;
using UnityEngine;

public class BuildingReinforcementSubMenu : SubMenuBase
{
}
