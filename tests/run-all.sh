#!/usr/bin/env bash
# Builds the whole solution and runs every test: the Unity-side tests with dotnet test, the
# launcher's (net48) under Mono with xunit's console runner, inside Xvfb.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build GarreDex.sln
packages="${NUGET_PACKAGES:-$HOME/.nuget/packages}"
runner="$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
for project in tests/*.Tests/*.Tests.csproj; do
    name=$(basename "$project" .csproj)
    if grep -q '<TargetFramework>net48<' "$project"; then
        xvfb-run -a mono "$runner" "tests/$name/bin/Debug/net48/$name.dll"
    else
        dotnet test "$project" --no-build
    fi
done
