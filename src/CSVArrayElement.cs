using System;

[Serializable]
public class CSVArrayElement
{
}
