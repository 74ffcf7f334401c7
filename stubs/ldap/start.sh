#!/bin/bash
# Active Directory stand-in: start Debian's slapd on ldap://127.0.0.1:389/ with a
# fresh database in <runDir> loaded from ad.ldif. Pid in <runDir>/slapd.pid.
# Stop: kill "$(cat <runDir>/slapd.pid)"
set -e
[ -n "$1" ] || { echo "usage: $0 <runDir>" >&2; exit 2; }
stub=$(cd "$(dirname "$0")" && pwd)
mkdir -p "$1"; run=$(cd "$1" && pwd)
rm -rf "$run/db"; mkdir -p "$run/db"
sed -e "s|@STUB@|$stub|g" -e "s|@RUN@|$run|g" "$stub/slapd.conf" > "$run/slapd.conf"
slapadd -q -f "$run/slapd.conf" -l "$stub/ad.ldif"
slapd -f "$run/slapd.conf" -h ldap://127.0.0.1:389/
for i in $(seq 50); do
  if ldapsearch -x -H ldap://127.0.0.1:389/ -D cn=ADAdmin,dc=eai,dc=local -w 'ADAdmin#1' \
       -b dc=eai,dc=local -s base dn >/dev/null 2>&1; then
    echo "slapd up on 127.0.0.1:389, pid $(cat "$run/slapd.pid")"; exit 0
  fi
  sleep 0.2
done
echo "slapd did not answer on 127.0.0.1:389" >&2; exit 1
