using System;

[Serializable]
public class Tutorial
{
}
