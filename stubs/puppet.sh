#!/bin/bash
# Stand-in for the helper programs SexyMW_Data\HeroPuppet.exe, SexyMW_Data\CannonBullet.exe and
# SexyMW_Data\WaterFaller.exe (started by PuppetMaster, CannonBullet, WaterFaller): connects to
# 127.0.0.1:21059 and prints each line it receives; exits when the connection closes.
exec 3<>/dev/tcp/127.0.0.1/21059 || exit 1
while IFS= read -r line <&3 || [ -n "$line" ]; do
    printf '%s\n' "$line" 2>/dev/null || exit 0   # stdout gone: stop
done
