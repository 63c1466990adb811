#!/usr/bin/env bash
# Builds everything, then runs the tests a class at a time, each class in a process of its own: every test runs a
# phone whose app leans on timers, and the phones a long run leaves behind would make the later ones late.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build ShifterApp.slnx
for class in $(grep -hoE "class [A-Za-z]*Tests\b" tests/ShifterApp.Tests/*.cs | cut -d" " -f2); do
    dotnet test tests/ShifterApp.Tests --no-build --filter "FullyQualifiedName~ShifterApp.Tests.$class."
done
