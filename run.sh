#!/usr/bin/env bash
# Builds and starts the site locally: core-banking stand-in (127.0.0.1:8091), SMTP server (127.0.0.1:2525, each
# message kept in the maildir run/mail), the clearing house's FTP server (127.0.0.1:2121, user eft, folders in
# run/ftp), the directory server (slapd, ldap://127.0.0.1:3389/, people from conf/directory.ldif),
# fastcgi-mono-server4 (127.0.0.1:9000) and nginx (http://127.0.0.1:8082/).
# State, logs and pid files go to run/. "./run.sh stop" stops what it started.
set -euo pipefail
ROOT="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
SRC="$ROOT/src" RUN="$ROOT/run" URL="http://127.0.0.1:8082/"
DB="$SRC/App_Data/eft.db"

stop() {
  for f in "$RUN"/nginx.pid "$RUN"/fastcgi.pid "$RUN"/cbs.pid "$RUN"/smtp.pid "$RUN"/ftp.pid "$RUN"/ldap.pid; do
    [ -f "$f" ] || continue
    pid=$(cat "$f")
    if kill -0 "$pid" 2>/dev/null; then
      kill -- "-$pid" 2>/dev/null || kill "$pid" 2>/dev/null || true
      for _ in $(seq 50); do kill -0 "$pid" 2>/dev/null || break; sleep 0.1; done
      kill -9 -- "-$pid" 2>/dev/null || true
    fi
    rm -f "$f"
  done
}

# start NAME CMD...: runs CMD in its own session (so stop can end its whole group), logs to run/logs/NAME.log
start() {
  local name=$1; shift
  setsid "$@" >"$RUN/logs/$name.log" 2>&1 < /dev/null &
  echo $! >"$RUN/$name.pid"
}

alive() { kill -0 "$(cat "$RUN/$1.pid")" 2>/dev/null || { echo "$1 exited; see run/logs/$1.log:" >&2; tail -20 "$RUN/logs/$1.log" >&2; exit 1; }; }

stop
[ "${1:-}" = "stop" ] && { echo "stopped"; exit 0; }

# A new database starts with new working files too (files, mails, FTP folders, core-banking data).
[ -f "$DB" ] || rm -rf "$RUN/files" "$RUN/mail" "$RUN/ftp" "$RUN/cbs/data" "$RUN/ldap"
mkdir -p "$RUN/logs" "$RUN/nginx" "$RUN/cbs/data" "$RUN/files/Inward/Complete" "$RUN/files/InwardReturn/Complete" \
         "$RUN/files/Out/Complete" "$RUN/files/OutReturn/Complete" "$RUN/files/Out/temp" "$RUN/ftp/out" "$RUN/ftp/outret"
# The seed's PathOut and PathOutReturn (Files/Out/, Files/OutReturn/) lie under the site root, where the pages link to them.
ln -sfn ../run/files "$SRC/Files"

dotnet build "$SRC/EFT_Proj.csproj" -nologo -v q
dotnet build "$ROOT/stubs/CbsServer" -nologo -v q -o "$RUN/cbs/bin"
dotnet build "$ROOT/stubs/ClearingHouse" -nologo -v q -o "$RUN/clearinghouse"

if [ ! -f "$DB" ]; then
  rm -f "$RUN/eft.db.new"
  sqlite3 -bail "$RUN/eft.db.new" < "$SRC/App_Data/eft.sql"
  mv "$RUN/eft.db.new" "$DB"
fi

CBS_EXE=$(ls "$RUN"/cbs/bin/*.exe | head -1)
start cbs mono "$CBS_EXE" 8091 "$RUN/cbs/data"
start smtp /usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:2525 -c aiosmtpd.handlers.Mailbox "$RUN/mail"
start ftp /usr/bin/python3 -m pyftpdlib -i 127.0.0.1 -p 2121 -u eft -P eft -w -d "$RUN/ftp"
sed "s|@RUN@|$RUN|g" "$ROOT/conf/slapd.conf" >"$RUN/slapd.conf"
[ -d "$RUN/ldap" ] || { mkdir -p "$RUN/ldap"; slapadd -f "$RUN/slapd.conf" -l "$ROOT/conf/directory.ldif"; }
start ldap slapd -d 0 -h ldap://127.0.0.1:3389/ -f "$RUN/slapd.conf"
start fastcgi env MONO_IOMAP=all fastcgi-mono-server4 /applications=/:"$SRC"/ /socket=tcp:127.0.0.1:9000
sed -e "s|@SRC@|$SRC|g" -e "s|@RUN@|$RUN|g" "$ROOT/conf/nginx.conf" >"$RUN/nginx.conf"
start nginx nginx -p "$RUN/nginx/" -e "$RUN/logs/nginx-error.log" -c "$RUN/nginx.conf"

# Wait until the sign-in page answers (the first hit compiles the pages and loads the model).
code=000
for _ in $(seq 240); do
  alive cbs; alive smtp; alive ftp; alive ldap; alive fastcgi; alive nginx
  code=$(curl -s -o /dev/null -w '%{http_code}' --max-time 60 "${URL}Login.aspx" || true)
  [ "$code" = 200 ] && break
  sleep 0.5
done
if [ "$code" != 200 ]; then
  echo "site did not answer 200 (last HTTP $code); see run/logs/" >&2
  exit 1
fi
echo "EFT site running at $URL (./run.sh stop to stop it)"
