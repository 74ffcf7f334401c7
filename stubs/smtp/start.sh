#!/bin/bash
# SMTP server stand-in: start Debian's aiosmtpd (package python3-aiosmtpd) on
# 127.0.0.1:25, no AUTH, saving every received message as one file in the
# maildir <mailDir>/new/ (raw RFC 822 text: headers incl. "Subject:", then body).
# Pid in <mailDir>/smtpd.pid, log in <mailDir>/smtpd.log. Stop: kill "$(cat <mailDir>/smtpd.pid)"
set -e
[ -n "$1" ] || { echo "usage: $0 <mailDir>" >&2; exit 2; }
mkdir -p "$1"; dir=$(cd "$1" && pwd)
mkdir -p "$dir/new" "$dir/cur" "$dir/tmp"
nohup /usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:25 \
  -c aiosmtpd.handlers.Mailbox "$dir" > "$dir/smtpd.log" 2>&1 < /dev/null &
echo $! > "$dir/smtpd.pid"
for i in $(seq 50); do
  if (exec 3<>/dev/tcp/127.0.0.1/25) 2>/dev/null; then
    echo "aiosmtpd up on 127.0.0.1:25, pid $(cat "$dir/smtpd.pid"), mail in $dir/new"; exit 0
  fi
  sleep 0.2
done
echo "aiosmtpd did not answer on 127.0.0.1:25" >&2; exit 1
