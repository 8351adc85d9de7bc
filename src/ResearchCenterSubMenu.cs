using System;
using UnityEngine;

public class ResearchCenterSubMenu : SubMenuBase
{
}
