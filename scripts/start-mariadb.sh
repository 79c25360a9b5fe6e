#!/bin/bash
# Starts a local MariaDB on 127.0.0.1 with the database and user that the tests and the example
# use; does nothing when they already answer.
set -e
if mysql -h127.0.0.1 -usyvalio -psyvalio syvalio -e 'SELECT 1' >/dev/null 2>&1; then exit 0; fi
if ! mysqladmin ping >/dev/null 2>&1; then
  [ -d /var/lib/mysql/mysql ] || mariadb-install-db --user=mysql --datadir=/var/lib/mysql >/dev/null
  mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
  (mysqld_safe --user=mysql --bind-address=127.0.0.1 >/dev/null 2>&1 &)
  for i in $(seq 60); do mysqladmin ping >/dev/null 2>&1 && break; sleep 1; done
fi
mysql -uroot <<'SQL'
CREATE DATABASE IF NOT EXISTS syvalio;
CREATE USER IF NOT EXISTS 'syvalio'@'127.0.0.1' IDENTIFIED BY 'syvalio';
CREATE USER IF NOT EXISTS 'syvalio'@'localhost' IDENTIFIED BY 'syvalio';
GRANT ALL ON syvalio.* TO 'syvalio'@'127.0.0.1';
GRANT ALL ON syvalio.* TO 'syvalio'@'localhost';
SQL
