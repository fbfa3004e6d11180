// Placeholder for the AircraftShader effect: the XNA stand-in draws nothing, it only needs this file to exist.
