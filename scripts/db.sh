#!/usr/bin/env bash
# Starts MariaDB and creates the recorder's database (stand-in) and the SDK database, user sdk/sdkpass.
set -euo pipefail
cd "$(dirname "$0")/.."
service mariadb start >/dev/null || service mysql start >/dev/null
mysql -uroot -e "CREATE USER IF NOT EXISTS 'sdk'@'localhost' IDENTIFIED BY 'sdkpass'; CREATE USER IF NOT EXISTS 'sdk'@'127.0.0.1' IDENTIFIED BY 'sdkpass'; GRANT ALL ON *.* TO 'sdk'@'localhost'; GRANT ALL ON *.* TO 'sdk'@'127.0.0.1';"
mysql -uroot < stubs/Recorder/recorder.sql
# the set-up tool's script: GO ends a batch, [VCLOGSDK] is the database name
sed 's/\[VCLOGSDK\]/VCLOGSDK/; s/^GO$/;/' 002_VelriMex/src/Database/mysql/VCLOGSDK.sql | mysql -uroot
