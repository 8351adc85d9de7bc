using System;
using UnityEngine;

public class AllianceWarSubMenu : SubMenuBase
{
}
