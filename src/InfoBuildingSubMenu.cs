using System;
using UnityEngine;

public class InfoBuildingSubMenu : SubMenuBase
{
}
