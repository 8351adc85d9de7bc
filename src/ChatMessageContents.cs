using System;
using MyProtoBuffer;

public class ChatMessageContents
{
}
