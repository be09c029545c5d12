#!/usr/bin/env bash
# Starts the game's server stand-in on the port of ServerUrl in GameConfig.json (5180), then the
# game (the GameManager component) in the Player, or the developer scene named as the first
# argument (e.g. ./start.sh EditorGameTest). Other options go to the Player (--data, --screen).
set -e
cd "$(dirname "$0")"
component=GameManager
if [ $# -gt 0 ] && [ "${1#--}" = "$1" ]; then component=$1; shift; fi
dotnet build stubs/GameServer -nologo -v q > /dev/null
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll 5180 > /dev/null &
server=$!
trap 'kill $server' EXIT
dotnet run --project stubs/Player -- "$component" "$@"
