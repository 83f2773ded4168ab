#!/bin/bash
# Builds every part and runs the tests (xunit, under Mono); the results go to TestResults/results.trx.
# Needs PostgreSQL on 127.0.0.1:5432 (example/db.sh starts it and makes the mpusx login).
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
rm -rf TestResults
dotnet test MPUSX.slnx --logger "trx;LogFileName=results.trx" --results-directory TestResults "$@"
