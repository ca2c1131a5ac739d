#!/bin/sh
# Module program stand-in: writes the folder it was started in to the marker file "uruchomiono" there.
pwd > uruchomiono
