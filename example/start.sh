#!/bin/bash
# The example's start: still to come (the DNN host stand-in, the host page, nginx and
# fastcgi-mono-server4). Today it only builds every part and creates the example's database.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
dotnet build "$root/MPUSX.slnx" -v q -nologo
bash "$root/example/db.sh" mpusx
echo "Built, and the database mpusx is created; serving the example on http://localhost:8080/ is still to come."
