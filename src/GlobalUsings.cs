// The building, unit and bag types live in namespace Base; some files use them without their own using.
global using Base;
