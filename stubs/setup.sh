#!/bin/bash
# Prepares this machine's stand-ins (see README, "Stand-ins"); run from the project's root.
set -euo pipefail
cd "$(dirname "$0")/.."
