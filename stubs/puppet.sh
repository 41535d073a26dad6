#!/bin/bash
# Stand-in for the three helper programs that PuppetMaster, CannonBullet and WaterFaller start (the
# host places it under each AppExePath): connects to 127.0.0.1:21059 and prints each line it
# receives (to the file PUPPET_LOG names, if set); exits when the connection closes.
exec 3<>/dev/tcp/127.0.0.1/21059 || exit 1
while IFS= read -r line <&3 || [ -n "$line" ]; do
    printf '%s\n' "$line" >>"${PUPPET_LOG:-/dev/stdout}" 2>/dev/null || exit 0   # stdout gone: stop
done
