using System;
using UnityEngine;

public class AllianceInfoSubMenu : SubMenuBase
{
}
