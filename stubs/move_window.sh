#!/bin/bash
# Stand-in for move_window.exe (started by ScreenResolutionChanger.Reboot): only says it ran.
echo "move_window: ran"
