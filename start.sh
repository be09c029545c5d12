#!/usr/bin/env bash
# Starts the game's server stand-in on the port of ServerUrl in GameConfig.json (5180), then the
# game (the GameManager component) in the Player. Options go to the Player (--data, --screen).
set -e
cd "$(dirname "$0")"
dotnet build stubs/GameServer -nologo -v q > /dev/null
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll 5180 > /dev/null &
server=$!
trap 'kill $server' EXIT
dotnet run --project stubs/Player -- GameManager "$@"
