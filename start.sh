#!/usr/bin/env bash
# Builds the program and the stand-ins, serves a receiver folder through the receiver stand-in on a
# pty linked as COM7 in ./run, and starts FileManager.exe from there. Closing the program ends the
# stand-in.
# Usage: ./start.sh [--port COM7] [--product SP80] [receiver-folder]
set -eu
top=$(cd "$(dirname "$0")" && pwd)
port=COM7
product=SP80
folder=
while [ $# -gt 0 ]; do
  case "$1" in
    --port) port=$2; shift 2 ;;
    --product) product=$2; shift 2 ;;
    *) folder=$(cd "$1" && pwd); shift ;;
  esac
done

dotnet build "$top/FileManager.sln" -nologo -v q
program="$top/FileManager/bin/Debug/net48"
standin="$top/stubs/ReceiverStandIn/bin/Debug/net48"
run="$top/run"
mkdir -p "$run"

# A sample receiver: internal memory (0), SD card (1) and log files (3), with files of several
# 32 KB blocks, one an exact multiple of 32768 bytes.
if [ -z "$folder" ]; then
  folder="$run/receiver"
  if [ ! -d "$folder" ]; then
    mkdir -p "$folder/0" "$folder/1" "$folder/3"
    head -c 100000 /dev/urandom > "$folder/0/G0001A26.347"
    head -c 65536 /dev/urandom > "$folder/0/G0002A26.347"
    echo "Sample receiver file" > "$folder/0/readme.txt"
    head -c 40000 /dev/urandom > "$folder/1/G0003A26.347"
    echo "Receiver log" > "$folder/3/20261213.log"
  fi
fi

socat pty,raw,echo=0,link="$run/$port" EXEC:"mono $standin/ReceiverStandIn.exe $folder --product $product" &
socat_pid=$!
trap 'kill $socat_pid 2>/dev/null || true' EXIT
sleep 1

cd "$run"
LD_PRELOAD="$standin/libptyioctl.so" mono "$program/FileManager.exe"
