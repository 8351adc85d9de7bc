// The building, unit and bag types live in namespace Base, the server messages in MyProtoBuffer; some files use them without their own using.
global using Base;
global using MyProtoBuffer;
global using CS;
