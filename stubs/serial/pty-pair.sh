#!/bin/sh
# Stands in for the serial cable to the board (stubs/serial): builds the LD_PRELOAD library and
# starts socat with a pty pair, $2 (default /dev/ttyUSB9) for the program and $1 (default
# /tmp/ttyBoardSim) for the board stand-in. Run both with LD_PRELOAD=<this folder>/libptyioctl.so.
# Usage: pty-pair.sh [sim end] [program end]   (stop with: kill $(cat /tmp/pty-pair.pid))
dir=$(cd "$(dirname "$0")" && pwd)
sim=${1:-/tmp/ttyBoardSim}
pc=${2:-/dev/ttyUSB9}
[ -e "$pc" ] && { echo "$pc exists already (another pty pair?)"; exit 1; }
[ -f "$dir/libptyioctl.so" ] || gcc -shared -fPIC -o "$dir/libptyioctl.so" "$dir/ptyioctl.c" -ldl || exit 1
socat pty,link="$pc",raw,echo=0 pty,link="$sim",raw,echo=0 &
echo $! > /tmp/pty-pair.pid
for i in 1 2 3 4 5 6 7 8 9 10; do [ -e "$pc" ] && [ -e "$sim" ] && break; sleep 0.2; done
echo "pty pair: $pc <-> $sim (socat pid $(cat /tmp/pty-pair.pid))"
