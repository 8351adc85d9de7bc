using System;
using UnityEngine;

public class BuildingUpgradeSubmenu : SubMenuBase
{
}
